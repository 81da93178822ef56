/*
 * Response data of the shop list request, with a check of a real-money price against the monthly
 * spending cap.
 */
using System;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class ShopListDto : BaseDto
    {
        public ShopSetDto shop { get; set; }
        public ShopInfoDto shop_info { get; set; }
        public ShopStatusDto shop_status { get; set; }

        public bool CanBuyThisMonth(int realMoneyPrice)
        {
            if (this.shop_status == null)
            {
                return false;
            }

            Debug.LogWarning("限度額" + this.shop_status.monthly_payment_limit);
            Debug.LogWarning("利用済額" + this.shop_status.monthly_payment);
            Debug.LogWarning("価格" + realMoneyPrice);

            // A limit of 0 means no cap. Otherwise the price must fit within what remains, e.g.
            // 4000 spent plus 1000 against a 5000 limit passes. A missing shop_status always
            // refuses.
            if (this.shop_status.monthly_payment_limit == 0)
            {
                return true;
            }

            return this.shop_status.monthly_payment + realMoneyPrice <= this.shop_status.monthly_payment_limit;
        }
    }
}
