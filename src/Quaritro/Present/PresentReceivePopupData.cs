/*
 * Carries the received presents from ReceiveItems into a receive popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Present
{
    public class PresentReceivePopupData : BaseDto
    {
        // 返却されたアイテムリスト
        public List<PresentListDto> received_list { get; set; }
    }
}
