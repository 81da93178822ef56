/*
 * Mission condition header that gathers its detail rows from the whole detail table, filtered by a
 * matching m_quest_mission_condition_id.
 */
using System.Linq;
using System.Collections.Generic;
using MessagePack;

namespace Quaritro.Model
{
    public class MQuestMissionCondition
    {
        public int m_quest_mission_condition_id { get; set; }
        public string description { get; set; }

        /// <summary>
        /// These two have no access modifier, so they are private to the class.
        /// </summary>
        bool need_clear_count { get; set; }
        int del_flag { get; set; }

        private List<MQuestMissionConditionDetail> _mQuestMissionConditionDetails = null;
        public List<MQuestMissionConditionDetail> MQuestMissionConditionDetails
        {
            get
            {
                // FindAll is scanned once per instance. The filtered list is non-null even when
                // empty, so it stays cached, and rows added to the repository later are not picked
                // up.
                if (_mQuestMissionConditionDetails == null)
                {
                    _mQuestMissionConditionDetails = MasterDataRepository.questMissionConditionDetail.FindAll()
                                                                         .Where(d => d.m_quest_mission_condition_id == this.m_quest_mission_condition_id)
                                                                         .ToList();
                        
                }

                return _mQuestMissionConditionDetails;
            }
        }
    }
}
