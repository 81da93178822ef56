/*
 * Lays out ItemCell rows for a list of UItemData and shows an empty-state panel when the list has
 * no entries. Cells need no extra setup when they are created.
 */
namespace Quaritro.ItemList
{
    using System.Collections.Generic;
    using UnityEngine;
    using RALDATOR.UI;

    public class ItemListerView : LayoutGroupItemLister<ItemCell, UItemData>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(ItemCell cell)
        {
            // 何もしない
        }

        public override void SetItemList(List<UItemData> dataList)
        {
            base.SetItemList(dataList);
            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
