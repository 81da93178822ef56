/*
 * Gathers the shop sections of the list response: two real-money item lists, the gem, item and
 * event exchange lists, and the medal categories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class ShopSetDto
    {
        public PaymentShopDto payment_limit { get; set; }
        public PaymentShopDto payment_gem { get; set; }
        public List<ShopExchangeItemDto> exchange_gem { get; set; }
        public ExchangeMedalDto exchange_medal { get; set; }
        public List<ShopExchangeItemDto> exchange_item { get; set; }
        public List<ShopExchangeItemDto> events { get; set; }
    }
}
