/*
 * Holds shop tab names as string-to-string pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class ShopInfoDto
    {
        public Dictionary<string, string> tab_name;
    }
}
