/*
 * Request to the story/quest_start endpoint, posting the quest id, talk experience and is_quest
 * flag as given.
 */
namespace Quaritro.Quest
{
    public class QuestStoryStartApi : AbstractApi
    {
        public override string ApiName { get { return "story/quest_start"; } }

        public QuestStoryStartApi(int questId, int talkExp, int isQuest)
        {
            PostParameter.Add("m_quest_id", questId);
            PostParameter.Add("talk_exp", talkExp);
            PostParameter.Add("is_quest", isQuest);
        }
    }
}
