/*
 * Names the shop/gem_get_history endpoint, and its constructor adds no post parameters.
 */
using UnityEngine;

namespace Quaritro.Shop.ShopChargeGemHistory
{
    /// <summary>
    /// ショップ購入履歴（ジェム）APIクラス
    /// </summary>
    public class ShopGemGetHistoryApi : AbstractApi
    {
        public ShopGemGetHistoryApi()
        {
        }

        public override string ApiName
        {
            get
            {
                return "shop/gem_get_history";
            }
        }
    }
}
