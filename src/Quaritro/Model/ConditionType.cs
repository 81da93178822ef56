/*
 * Condition kinds; only none (0) and chara (1) are defined.
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum ConditionType
    {
        none = 0,
        chara = 1, // キャラ
    }
}
