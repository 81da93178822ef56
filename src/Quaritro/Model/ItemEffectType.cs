/*
 * Item effects: point_up (0) is the score item, fixed_enemy (1) the empty-slot item.
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum ItemEffectType
    {
        // 得点アイテム
        point_up = 0,

        // 空き枠アイテム
        fixed_enemy = 1
    }
}
