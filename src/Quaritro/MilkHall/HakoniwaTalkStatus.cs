/*
 * Plain pair of current and maximum counts for a talk status.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class HakoniwaTalkStatus
    {
        public int current;
        public int max;
    }
}
