/*
 * Selection view laid out by a LayoutGroup, pooling cells the same way as the lister: clones of
 * the hidden prototype are made only when the list grows, and surplus ones are hidden. Each new
 * cell's click and long tap are wired once to the base class's handlers, and each drawn cell's
 * CellInfo receives its data and selected flag. Refresh redraws every active cell from its
 * CellInfo and the current selection.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RALDATOR.UI
{
    /// <summary>
    /// LayoutGroupのアイテム選択表示
    /// </summary>
    public abstract class LayoutGroupItemSelector<ITEMCELL, ITEMDATA> : ItemSelectorBase<ITEMCELL, ITEMDATA>
        where ITEMCELL : ItemSelectorCell<ITEMDATA>
        where ITEMDATA : class
    {
        [SerializeField]
        protected LayoutGroup _layoutGroup;
        [SerializeField]
        protected ITEMCELL _cellPrototype;

        protected List<ITEMCELL> _cells = new List<ITEMCELL>();

        protected override void Init()

        {
            _cellPrototype.gameObject.SetActive(false);
        }

        protected override void CreateCells(List<ITEMDATA> dataList)
        {
            int count = _currentDataList.Count;
            for (int i = _cells.Count; i < count; i++)
            {
                ITEMCELL cell = GameObject.Instantiate(_cellPrototype, _layoutGroup.transform);
                cell.name = i.ToString();
                _cells.Add(cell);
                // Each lambda captures its own iteration's cell, so each listener reports its own
                // cell; listeners are added only when a cell is created, so reused cells are not
                // wired twice.
                cell.onClick.AddListener(() => { OnClickItemCell(cell); });
                cell.onLongTap.AddListener(() => { OnLongTapItemCell(cell); });
                OnCreateCell(cell);
            }

            for (int i = 0; i < count; i++)
            {
                ITEMCELL target = _cells[i];
                target.gameObject.SetActive(true);
                target.StartDrawData(_currentDataList[i]);

                // CellInfo ties the pooled cell to its current item, which OnClickItemCell and
                // Refresh read.
                CellInfo info = GetCellInfo(_cells[i]);
                info.data = _currentDataList[i];
                target.StartDrawData(info.data);
                if(_selectedDataList != null)
                {
                    // The index is the item's position in selection order, or -1;
                    // changeSelectionFlag is false because this is a rebuild, not a user change.
                    int selectionIndex = _selectedDataList.FindIndex(d => d == _currentDataList[i]);
                    info.selected = selectionIndex != -1;
                    DrawCellSelection(target, info, selectionIndex, false);
                }
            }

            for (int i = count, length = _cells.Count; i < length; i++)
            {
                _cells[i].gameObject.SetActive(false);
            }
        }

        public override void Refresh()
        {
            foreach (ITEMCELL cell in _cells)
            {
                if(cell == null || !cell.gameObject.activeSelf)
                {
                    continue;
                }

                CellInfo info = GetCellInfo(cell);

                // Cells whose CellInfo never received data are skipped.
                if (info.data != null)
                {
                    cell.StartDrawData(info.data);
                    int selectionIndex = _selectedDataList.FindIndex(d => d == info.data);
                    // The flag is true only when the cell's selected state flipped since it was
                    // last drawn; e.g. a cell that was selected and is no longer in the list gets
                    // true.
                    bool changeSelectionFlag = info.selected;
                    info.selected = selectionIndex != -1;
                    DrawCellSelection(cell, info, selectionIndex, changeSelectionFlag != info.selected);
                }
            }
        }

        protected override ITEMCELL GetCellByIndex_Inner(int index)
        {
            return _cells[index];
        }
    }
}
