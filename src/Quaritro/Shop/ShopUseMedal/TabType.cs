/*
 * Medal shop tabs numbered from 1: Card, Jewel, BGM and Voice.
 */
using UnityEngine;

namespace Quaritro.Shop.ShopUseMedal
{
    public enum TabType
    {
        Card = 1,
        Jewel,
        BGM,
        Voice,
    }
}
