/*
 * Lists character IDs as thumbnail cells in a layout group and shows a placeholder panel when the
 * list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.Battle
{
    /// <summary>
    /// キャラサムネリスト
    /// </summary>
    public class CharaThumbLister : LayoutGroupItemLister<CharaThumbListerCell, int>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(CharaThumbListerCell cell)
        {

        }

        public override void SetItemList(List<int> dataList)
        {
            base.SetItemList(dataList);
            // The placeholder's visibility follows the item count of each new list: shown at zero
            // and hidden otherwise.
            pnListIsEmpty.SetActive(dataList.Count == 0);

        }
    }
}
