/*
 * Extends BaseDto with info, a rank bonus record and decks; StartModalTalk reads the finish-talk
 * reply as this type.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallTopDto : BaseDto
    {
        public MilkHallInfoDto hakoniwa;
        public MilkHallRankBonusMasterData bonus;
        public MilkHallDeckDto[] deck_list;
    }
}
