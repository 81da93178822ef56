/*
 * Finish request for a quest story; it posts the quest id, the talk experience, and the quest flag
 * as an integer.
 */
namespace Quaritro.Story.Card
{
	public class QuestStoryFinishApi : BaseStoryFinishApi
	{
		public QuestStoryFinishApi(int questId, int talkExp, int isQuest)
		{
			PostParameter.Add("m_quest_id", questId);
			PostParameter.Add("talk_exp", talkExp);
			PostParameter.Add("is_quest", isQuest);
		}

		public override string ApiName => "story/quest_finish";
	}
}
