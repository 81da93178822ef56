/*
 * Who may use a character spot: the partner, a specified character, or anyone.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public enum CharaSpotType
    {
        /// <summary>相棒固定</summary>
        Pair,

        /// <summary>指定キャラ</summary>
        Specific,

        /// <summary>自由入場</summary>
        Free
    }
}
