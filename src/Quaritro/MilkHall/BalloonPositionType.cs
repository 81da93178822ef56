/*
 * Where a speech balloon sits; members take implicit values in declaration order, Left 0 through
 * BottomCenter 5.
 */
using UnityEngine;
using System;

namespace Quaritro.MilkHall
{
    /// <summary>
    /// ふきだしの表示位置タイプ
    /// </summary>
    public enum BalloonPositionType
    {
        #region Enum

        Left,
        Right,
        Center,
        BottomLeft,
        BottomRight,
        BottomCenter,

        #endregion Enum
    }
}
