/*
 * Size of the card drop effect: Small 1, Middle 2, Large 3.
 */
using UnityEngine;

namespace Quaritro.Quest.Main
{
    // カードドロップ表演区別
    public enum DropEffectType
    {
        Small = 1,
        Middle,
        Large,
    }
}
