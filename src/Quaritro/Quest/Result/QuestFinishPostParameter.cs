/*
 * Scene parameter for the quest result, holding the played quest's request data, place and
 * background file. GetMQuest returns the matching master quest, or null when none matches.
 */
using System.Linq;
using Quaritro.Model;

namespace Quaritro.Quest.Result {
    public class QuestFinishPostParameter {
        public QuestPlayPostParameter param { get; set; }
        public QuestPlace questPlace { get; set; }
        public string background_file_name { get; set; }

        public MQuest GetMQuest()
        {
            return MasterDataRepository.quest.FindAll().FirstOrDefault((MQuest q) => q.m_quest_id == param.m_quest_id);
        }
    }
}
