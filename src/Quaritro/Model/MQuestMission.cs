/*
 * Quest mission row carrying area, difficulty, number, mission type, condition and reward fields.
 * Its MQuestMissionCondition is resolved lazily from MasterDataRepository by
 * m_quest_mission_condition_id.
 */
using MessagePack;

using Quaritro.Quest;

namespace Quaritro.Model
{
	public class MQuestMission
    {
        private MQuestMissionCondition _mQuestMissionCondition = null;
        public MQuestMission(){}

        public int m_quest_mission_id { get; set; }
        public int m_area_id { get; set; }
        public AreaDifficulty stage_type { get; set; }
        public int m_quest_id { get; set; }
        public int number { get; set; }
        public MissionType mission_type { get; set; }
        public int m_quest_mission_condition_id { get; set; }
        /// <summary>
        /// These two are plain row values, read directly and apart from the condition object
        /// reached through m_quest_mission_condition_id.
        /// </summary>
        public int condition_id { get; set; }
        public int condition_value { get; set; }
        public GiveType give_type { get; set; }
        public int give_id {get; set; }
        public int give_count { get; set; }

        public MQuestMissionCondition MQuestMissionCondition
        {
            get
            {
                // Cached after the first non-null lookup; a null result is looked up again on
                // every access.
                if (this._mQuestMissionCondition == null)
                {
                    this._mQuestMissionCondition = MasterDataRepository.questMissionCondition.FindOne(this.m_quest_mission_condition_id);
                }
                return this._mQuestMissionCondition;
            }
        }

        public MissionStatus clear_status { get; set; }
    }
}
