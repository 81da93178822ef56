/*
 * One cost entry: its id, effect, count and cost type.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallCallSupportCostList
    {
        public int cost_id;
        public int effect;
        public int cost_count;
        public MilkHallCallSupportCostType cost_type;
    }
}
