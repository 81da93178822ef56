/*
 * Lays tab cells out in a layout group and lets callers address them by series. SelectTab pushes
 * the chosen series to every cell so each shows its active or inactive button, and GetCellByType
 * finds the cell drawn for a series. Both walk the lister's _cells.
 */
using UnityEngine.Events;
using RALDATOR.UI;

namespace Quaritro.Card.Gacha
{
    public class TabListerView:LayoutGroupItemLister<TabListerCell, TabListerCellDto>
    {
        protected override void OnCreateCell(TabListerCell cell)
        {
            // do nothing
        }

        /// <summary>
        /// タブ選択時のボタン表示切り替え
        /// </summary>
        /// <param name="type">タブのタイプ</param>
        public void SelectTab(GachaSeries type)
        {
            // 全タブセルのタブの見た目をセットする
            foreach(TabListerCell cell in _cells)
            {
                // Each cell compares against its own stored series, so every cell is updated, not
                // only the newly selected one.
                cell.SwitchTabState(type);
            }
        }

        /// <summary>
        /// タイプからTabListerCellを取得する
        /// </summary>
        /// <param name="type">タブのタイプ</param>
        /// <returns>該当するセル。無ければnull</returns>
        public virtual TabListerCell GetCellByType(GachaSeries type)
        {
            foreach (TabListerCell cell in _cells)
            {
                if (cell.isType(type))
                {
                    // If several cells share a series, the first one in _cells is returned.
                    return cell;
                }
            }
            return null;
        }
    }
}
