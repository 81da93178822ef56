/*
 * Identifies each guide by a fixed integer code; no member takes 10 through 12, and Evolve is 13.
 */
using UnityEngine;

namespace Quaritro.Guide
{
    public enum GuideType
    {
        FirstStory         = 1,
        FirstQuestAndBattle = 2,
        FirstExtraBattle    = 3,
        FirstCardDiscard    = 4,
        FirstCharaDressUp   = 5,
        FirstTitleList    = 6,
        MilkHall    = 7,
        Awake    = 8,
        HomeFullScreen = 9,
        
        Evolve = 13,
    }
}
