/*
 * One rank's row in the reward list: the name, a score range with null for an open end, the
 * rewards, and whether it is the current rank.
 */
using System.Collections.Generic;

namespace Quaritro.MilkHall
{
    public class RankRewardData
    {
        public string rank_name;
        public int? min_param;
        public int? max_param;
        public List<MilkHallRankBonusMasterData> reward_list;
        public bool is_current_rank;
    }
}
