/*
 * Battle strength levels, implicitly numbered from none (0) to strongest (4).
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum BattleType
    {
        none = 0,
        light,
        middle,
        strong,
        strongest,
    }
}
