/*
 * Groups the medal exchange shop into five categories (card, stone, ticket, BGM and voice), each
 * holding its own item list.
 */
using System;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class ExchangeMedalDto
    {
        public ExchangeShopDto medal_card { get; set; }
        public ExchangeShopDto medal_stone { get; set; }
        public ExchangeShopDto medal_ticket { get; set; }
        public ExchangeShopDto medal_bgm { get; set; }
        public ExchangeShopDto medal_voice { get; set; }
    }
}
