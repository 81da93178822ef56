/*
 * Info fields: id, rank, unparsed date strings, cost type and count, rest and max counts, and two
 * support-cost groups.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallInfoDto
    {
        public int m_hakoniwa_id;
        public string rank;
        public string play_start_date;
        public string finish_date;
        public string base_finish_date;
        public string shuffle_date;
        public string cost_type;
        public int cost_count;
        /// <summary>
        /// These two counts start at 1, not 0, when an instance is created.
        /// </summary>
        public int rest_count = 1;
        public int max_count = 1;
        public MilkHallCallSupportCost hakoniwa_time;
        public MilkHallCallSupportCost hakoniwa_count;
    }
}
