/*
 * Holds one mission-detail row and fetches its MMissionCondition on demand through a DAO query
 * keyed by m_mission_condition_id, then keeps that condition in a private field.
 */
using System;
using MessagePack;

using Quaritro.Quest;

namespace Quaritro.Model
{
    public class MMissionDetail
    {
        public int m_mission_detail_id { get; set; }
        public int m_mission_id { get; set; }
        public int m_mission_condition_id { get; set; }
        public int need_count { get; set; }
        public string description { get; set; }
        public int del_flag { get; set; }
        public DateTime? reg_date { get; set; }
        public DateTime? update_date { get; set; }

    	private MMissionCondition _mMissionCondition = null;
        public MMissionCondition MMissionCondition
        {
            get
            {
                // The query runs only while the cache is null, so each instance normally reads at
                // most once. It keeps the first row, and an empty result makes the [0] index
                // throw.
                if(this._mMissionCondition == null)
                {
                    MMissionConditionGetDao dao = new MMissionConditionGetDao();
                    dao.AddParameter(m_mission_condition_id);
                    this._mMissionCondition = dao.Read<MMissionCondition>()[0];
                }
                return this._mMissionCondition;
            }
        }
    }
}
