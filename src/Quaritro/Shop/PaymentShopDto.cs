/*
 * Carries the real-money shop items from the shop list data. Each item pairs display text and an
 * image name with a price, a store product id, a purchase limit, a purchase count and deadline
 * fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class PaymentShopDto
    {
        public List<PaymentShopItemDto> item_list { get; set; }
    }

    [Serializable]
    public class PaymentShopItemDto
    {
        public int m_payment_id { get; set; }
        public int m_exchange_shop_id { get; set; }
        public CategoryType category_type { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image_file_name { get; set; }
        public int limit_count { get; set; }
        public int buy_count { get; set; }
        public DateTime end_date { get; set; }
        public int remaining_seconds { get; set; }
        public int m_price_id { get; set; }
        public int price { get; set; }
        public string product_id { get; set; }
        public List<ShopItemDetail> detail { get; set; }

        /// <summary>
        /// A limit_count of 0 means unlimited, so the item is never sold out; otherwise it is sold
        /// out once buy_count reaches the limit, e.g. limit 3 with 3 bought.
        /// </summary>
        public bool IsOutOfStock => this.limit_count == 0 ? false : this.buy_count >= this.limit_count;
    }
}
