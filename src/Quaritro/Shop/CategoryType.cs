/*
 * Shop categories: normal, beginner, limited, and daily, weekly or monthly limits.
 */
using UnityEngine;

namespace Quaritro.Shop
{
    public enum CategoryType
    {
        normal = 0,
        beginner = 1,
        limited = 2,
        limit_daily = 3,
        limit_weekly = 4,
        limit_monthly = 5,
    }
}
