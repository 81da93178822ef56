/*
 * Fills one gem purchase history row: the date as yyyy/MM/dd, gem counts with a 個 suffix and
 * amounts with a ￥ prefix, all grouped with n0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopChargeGemHistory
{
    /// <summary>
    /// ショップ購入履歴のリストセルクラス
    /// </summary>
    public class ItemCell : ItemListerCell<ShopGemGetHistoryDto.GemGetHistory>
    {
        [SerializeField] private Text _buyDateText;
        [SerializeField] private Text _buyCountText;
        [SerializeField] private Text _buyPriceText;
        [SerializeField] private Text _depositText;
        [SerializeField] private Text _depositPriceText;

        protected override IEnumerator DrawData(ShopGemGetHistoryDto.GemGetHistory data)
        {
            //各テキストを入れ込む
            _buyDateText.text = data.get_date.ToString("yyyy/MM/dd");
            // For example, 1500 shows as 1,500個. rest_count and rest_price give the gems still
            // left from that purchase and their value.
            _buyCountText.text = string.Format("{0:n0}個", data.get_purchase_gem_count); 
            _buyPriceText.text = string.Format("￥{0:n0}", data.buy_price);
            _depositText.text = string.Format("{0:n0}個", data.rest_count);
            _depositPriceText.text = string.Format("￥{0:n0}", data.rest_price);
            yield break;
        }
    }
}
