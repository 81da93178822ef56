/*
 * Extends BaseDto with a talk status and a list of character talk entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallTalkListDto : BaseDto
    {
        public HakoniwaTalkStatus hakoniwa_talk_status;
        public List<CharaHakoniwaTalkData> chara_hakoniwa_talk_list;
    }
}
