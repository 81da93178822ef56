using UnityEngine;

namespace Quaritro.Shop
{
    /// <summary>
    /// ショップの表示タイプ
    /// </summary>
    public enum ShopDisplayType
    {
        #region Constants

        /// <summary>通常商品(APIで返されないが、商品一覧には{type:-1}を入れる)</summary>
        shop_limited = 0,

        /// <summary>石の購入</summary>
        charge_gem = 1,

        /// <summary>石に交換</summary>
        exchange_gem = 2,

        /// <summary>ガチャメダルに交換</summary>
        exchange_medal = 3,

        /// <summary>アイテムに交換</summary>
        exchange_item = 4,

        /// <summary>シブヤスニーズ</summary>
        events = 5

        #endregion Constants
    }
}
