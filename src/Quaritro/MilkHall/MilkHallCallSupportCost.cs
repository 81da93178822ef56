/*
 * Groups a rest count and a maximum count with a list of cost entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallCallSupportCost
    {
        public int rest_count;
        public int max_count;
        public List<MilkHallCallSupportCostList> cost_list;
    }
}
