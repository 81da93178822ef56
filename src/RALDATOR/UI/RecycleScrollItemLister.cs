/*
 * Feeds the data list to a RecycleGridScroll, which creates and reuses item objects itself. Init
 * registers two listeners: one calls OnCreateCell when the scroll creates an item, and the other
 * draws the matching data item whenever the scroll shows an item at an index. CreateCells passes
 * only the item count, so cells are drawn as they appear.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALDATOR.UI
{
    /// <summary>
    /// RecycleScrollでのItemListerの表示。RecycleScrollの用途にあってないかもしれない
    /// </summary>
    /// <typeparam name="ITEMCELL">アイテムのゲームオブジェクト</typeparam>
    /// <typeparam name="ITEMDATA">アイテムに渡すデータ</typeparam>
    public abstract class RecycleScrollItemLister<ITEMCELL, ITEMDATA> : ItemListerBase<ITEMCELL, ITEMDATA>
        where ITEMCELL : ItemListerCell<ITEMDATA>
    {
        [SerializeField]
        protected RecycleGridScroll _recycleGridScroll;

        protected override void Init()
        {
            _recycleGridScroll.onCreateItem.AddListener((GameObject itemObject) =>
            {                
                // Objects without an ITEMCELL component are ignored.
                ITEMCELL cell = itemObject.GetComponent<ITEMCELL>();
                if (cell != null)
                {
                    OnCreateCell(cell);
                }
            });

            _recycleGridScroll.onAppearItem.AddListener((int index, GameObject itemObject) =>
            {
                // Indices at or past the data count are ignored, so an index left over from a
                // longer earlier list draws nothing.
                if (_currentDataList == null || _currentDataList.Count <= index)
                {
                    return;
                }
                ITEMCELL cell = itemObject.GetComponent<ITEMCELL>();
                if (cell == null)
                {
                    return;
                }
                ITEMDATA data = _currentDataList[index];
                cell.StartDrawData(data);
            });
        }

        protected override void CreateCells(List<ITEMDATA> dataList)
        {
            // Only the count is passed; data is read from _currentDataList when items appear, so
            // that list must already hold the new data, as SetItemList ensures.
            _recycleGridScroll.Show(dataList.Count);
        }

        protected override ITEMCELL GetCellByIndex_Inner(int index)
        {
            // Returns the ITEMCELL component on whatever object the scroll maps to this index.
            GameObject gameObject = _recycleGridScroll.GetChildByIndex(index);
            return gameObject.GetComponent<ITEMCELL>();
        }

        public virtual void ResetPosition()
        {
            _recycleGridScroll.ResetPosition();
        }
    }
}
