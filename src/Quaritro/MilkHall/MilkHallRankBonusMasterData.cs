/*
 * Master record tying an id and a rank to a given item's type, id, count and rate.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallRankBonusMasterData
    {
        public int m_hakoniwa_rank_bonus_id;
        public int m_hakoniwa_id;
        public string rank;
        public string give_type;
        public int give_id;
        public int give_count;
        public int rate;
    }
}
