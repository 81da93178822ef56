/*
 * Lists purchase history rows, and after the base class fills them, shows a placeholder only when
 * the list has zero entries.
 */
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopChargeGemHistory
{
    /// <summary>
    /// ショップ購入履歴のリストビュークラス
    /// </summary>
    public class ItemListerView : LayoutGroupItemLister<ItemCell, ShopGemGetHistoryDto.GemGetHistory>
    {
        /// <summary>履歴が0件の時に表示するオブジェクト</summary>
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(ItemCell cell)
        {
        }

        public override void SetItemList(List<ShopGemGetHistoryDto.GemGetHistory> dataList)
        {
            base.SetItemList(dataList);

            //履歴が0件の時
            if(pnListIsEmpty)
            {
                pnListIsEmpty.SetActive(dataList.Count == 0);
            }
        }
    }
}
