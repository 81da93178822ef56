/*
 * Shows the data list as children of a LayoutGroup, using a pool of clones of a hidden prototype.
 * CreateCells grows the pool only when there are more items than cells. It then activates and
 * fills the first count cells in data order and hides the rest, so cells are reused across calls
 * and never destroyed here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RALDATOR.UI
{
    /// <summary>
    /// LayoutGroupでのItemLister表示 一般的なScroll処理と強い相性がある
    /// </summary>
    /// <typeparam name="ITEMCELL">アイテムのゲームオブジェクト</typeparam>
    /// <typeparam name="ITEMDATA">アイテムに渡すデータ</typeparam>
    public abstract class LayoutGroupItemLister<ITEMCELL, ITEMDATA> : ItemListerBase<ITEMCELL, ITEMDATA>
        where ITEMCELL : ItemListerCell<ITEMDATA>
    {
        [SerializeField]
        protected LayoutGroup _layoutGroup;
        [SerializeField]
        protected ITEMCELL _cellPrototype;

        protected List<ITEMCELL> _cells = new List<ITEMCELL> ();

        protected override void Init()

        {
            _cellPrototype.gameObject.SetActive(false);
        }

        protected override void CreateCells(List<ITEMDATA> dataList)
        {
            int count = _currentDataList.Count;

            // Starts at the current pool size, so only missing cells are cloned and OnCreateCell
            // runs once per new cell; e.g. 3 cells and 5 items clone cells 3 and 4.
            for (int i = _cells.Count; i < count; i++)
            {
                ITEMCELL cell = GameObject.Instantiate(_cellPrototype, _layoutGroup.transform);
                cell.name = i.ToString();
                _cells.Add(cell);
                OnCreateCell(cell);
            }

            for (int i = 0; i < count; i++)
            {
                // Activation comes before StartDrawData because an inactive cell would not start
                // its draw coroutine.
                _cells[i].gameObject.SetActive(true);
                _cells[i].StartDrawData(_currentDataList[i]);
            }

            // Surplus cells are hidden rather than destroyed, ready for a later longer list, and
            // GetCellList leaves them out.
            for (int i = count, length = _cells.Count; i < length; i++)
            {
                _cells[i].gameObject.SetActive(false);
            }
        }

        protected override ITEMCELL GetCellByIndex_Inner(int index)
        {
            return _cells[index];
        }

        public List<ITEMCELL> GetCellList()
        {
            return _cells.FindAll(cell => cell.gameObject.activeSelf);
        }
    }
}
