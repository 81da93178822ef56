/*
 * Adds selection on top of the item lister. The selected data is kept in _selectedDataList in the
 * order chosen, and each cell has a CellInfo that links it to its data and its selected flag.
 * Subclasses build the cells, wire their taps to OnClickItemCell and OnLongTapItemCell, and
 * implement Refresh to redraw cells through DrawCellSelection. When taps, SetSelection,
 * ValidateSelection or a new item list change the selection, onChangeSelection is raised after the
 * cells are redrawn. maxSelectableCount, _forceMultiSelectMode and _allowZeroSelection choose
 * between single and multiple selection and decide whether the last item can be deselected.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALDATOR.UI
{

    /// <summary>
    /// アイテム選択表示の基底class
    /// </summary>
    public abstract class ItemSelectorBase<ITEMCELL, ITEMDATA> : ItemListerBase<ITEMCELL, ITEMDATA>
        where ITEMCELL : ItemSelectorCell<ITEMDATA>
        where ITEMDATA : class
    {
        public ItemSelectorBase<ITEMCELL, ITEMDATA>.SelectEvent onChangeSelection
        {
            get { return _onChangeSelection; }
        }
        
        public ItemSelectorBase<ITEMCELL, ITEMDATA>.TapEvent onTapItem
        {
            get { return _onTapItem; }
        }

        public ItemSelectorBase<ITEMCELL, ITEMDATA>.TapEvent onLongTapItem
        {
            get { return _onLongTapItem; }
        }

        public List<ITEMDATA> selectedDataList
        {
            get { return _selectedDataList; }
        }

        /// <summary>
        /// maxSelectableCountを設定してからリストを表示する。
        /// </summary>
        public uint maxSelectableCount
        {
            set
            {
                // Lowering the limit drops selections from the end, most recently added first;
                // e.g. with three selected and the limit set to 1, only the first is kept. Refresh
                // redraws the cells, but onChangeSelection is not raised here.
                if (value < _maxSelectableCount)
                {
                    while (_selectedDataList.Count > value)
                    {
                        _selectedDataList.RemoveAt(_selectedDataList.Count - 1);
                    }
                }

                _maxSelectableCount = value;

                Refresh();
            }
            get
            {
                return _maxSelectableCount;
            }
        }

        /// <summary>
        /// 0 turns off selection in OnClickItemCell, though taps still raise onTapItem; 1 without
        /// _forceMultiSelectMode means single selection, where a tap replaces the current item.
        /// </summary>
        [SerializeField]
        protected uint _maxSelectableCount;
        /// <summary>
        /// Forces the multi-select branch even when the limit is 1, so a tap on another item is
        /// refused instead of replacing the first.
        /// </summary>
        [SerializeField]
        protected bool _forceMultiSelectMode;
        /// <summary>
        /// In multi-select mode, unselected cells are drawn as not selectable once the limit is
        /// reached.
        /// </summary>
        [SerializeField]
        protected bool _disableCellsWithMaxSelection = true;
        /// <summary>
        /// falseの場合は単一選択時のタップで選択中のアイテムから別のアイテムに切り替え。(選択解除はできない)
        /// trueの場合は選択の解除が可能になる。
        /// </summary>
        [SerializeField]
        protected bool _allowZeroSelection = true;
        
        /// <summary>
        /// タップ処理
        /// </summary>
        [SerializeField]
        protected TapEvent _onTapItem = new TapEvent();
        /// <summary>
        /// 長押し処理
        /// </summary>
        [SerializeField]
        protected TapEvent _onLongTapItem = new TapEvent();
        /// <summary>
        /// 選択処理
        /// </summary>
        [SerializeField]
        protected SelectEvent _onChangeSelection = new SelectEvent();

        // 選択状況の配列
        protected List<ITEMDATA> _selectedDataList = new List<ITEMDATA> ();
        // セル情報
        protected List<CellInfo> _cellInfoList = new List<CellInfo> ();

        /// <summary>
        /// リストの表示。
        /// </summary>
        public override void SetItemList(List<ITEMDATA> dataList)
        {
            // Keeps the current selection as it is: the same list instance is passed with
            // validation off, so ExecValidateSelection changes nothing.
            ExecSetItemListWithSelection(dataList, _selectedDataList, false);
        }

        /// <summary>
        /// リストの表示と選択
        /// </summary>
        /// <param name="validateSelection">選択データの整合性チェック (true = 選択中の項目を有効にする条件をチェックする)</param>
        public virtual void SetItemList(List<ITEMDATA> dataList, bool validateSelection)
        {
            ExecSetItemListWithSelection(dataList, _selectedDataList, validateSelection);
        }

        /// <summary>
        /// リストの表示と選択
        /// </summary>
        /// <param name="selectedList">選択しておく項目</param>
        /// <param name="validateSelection">選択データの整合性チェック (true = selectedListを有効にする条件をチェックする)</param>
        public virtual void SetItemListWithSelection(List<ITEMDATA> dataList, List<ITEMDATA> selectedList, bool validateSelection = false)
        {
            ExecSetItemListWithSelection(dataList, selectedList, validateSelection);
        }

        /// <summary>
        /// 選択項目の変更
        /// </summary>
        /// <param name="selectedList">選択しておく項目</param>
        /// <param name="validateSelection">選択データの整合性チェック (true = selectedListを有効にする条件をチェックする)</param>
        public virtual void SetSelection(List<ITEMDATA> selectedList, bool validateSelection = false)
        {
            // Cells are redrawn and listeners told only when the contents or order actually
            // changed.
            if (ExecValidateSelection(selectedList, validateSelection))
            {
                Refresh();
                _onChangeSelection.Invoke(_selectedDataList);
            }
        }

        /// <summary>
        /// 選択状況を再チェックして、無効な選択状態を排除します。例として、リストの表示条件が変更した際にこの関数を実行することにより、無効な選択状態を排除できます。
        /// </summary>
        public virtual void ValidateSelection()
        {
            // Validating the current list keeps only items still in _currentDataList for which
            // IsSelectable is true.
            if (ExecValidateSelection(_selectedDataList, true))
            {
                Refresh();
                _onChangeSelection.Invoke(_selectedDataList);
            }
        }

        protected void ExecSetItemListWithSelection(List<ITEMDATA> dataList, List<ITEMDATA> selectedList, bool validateSelection = false)
        {
            if(!gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Activate this GameObject before SetItemList!");
            }

            // この関数が呼ばれて初めて初期化する
            InitIfNeeded();

            _currentDataList.Clear();
            if (dataList != null && dataList.Count > 0)
            {
                _currentDataList.AddRange(dataList);
            }

            // The selection is settled before CreateCells so the new cells are drawn with it, and
            // the event is raised only after the cells exist.
            bool updated = ExecValidateSelection(selectedList, validateSelection);

            CreateCells(_currentDataList);

            if(updated)
            {
                _onChangeSelection.Invoke(_selectedDataList);
            }
        }

        /// <summary>
        /// Returns true when the selected items or their order changed.
        /// </summary>
        protected bool ExecValidateSelection(List<ITEMDATA> selectedList, bool validateSelection)
        {
            // A copy is needed because the branches below may clear _selectedDataList in place.
            List<ITEMDATA> prevSelection = new List<ITEMDATA>(_selectedDataList);
            if (validateSelection)
            {
                if (selectedList != null)
                {
                    // FindAll builds a new list in selectedList's order, so _selectedDataList
                    // becomes a different instance and the caller's list is left unchanged.
                    _selectedDataList = selectedList.FindAll(data => _currentDataList.IndexOf(data) != -1 && IsSelectable(data));
                }
                else
                {
                    _selectedDataList.Clear();
                }
            }
            else
            {
                // When the caller passed _selectedDataList itself, clearing it would also empty
                // the source, so the same-instance case is left untouched.
                if(_selectedDataList != selectedList)
                {
                    _selectedDataList.Clear();
                    if (selectedList != null)
                    {
                        // Without validation the items are copied as given, including any that are
                        // not in the current data.
                        _selectedDataList.AddRange(selectedList);
                    }
                }
            }

            // SequenceEqual uses ITEMDATA's default equality and compares in order, so a change of
            // order alone counts as a change.
            return !prevSelection.SequenceEqual(_selectedDataList);

        }

        /// <summary>
        /// 表示と選択管理
        /// </summary>
        protected virtual void DrawCellSelection(ITEMCELL target, CellInfo info, int selectionIndex, bool changeSelectionFlag)
        {
            // Selected cells stay selectable so they can be deselected. An unselected cell becomes
            // unselectable in multi-select mode with _disableCellsWithMaxSelection once the
            // selection is full, e.g. limit 3 with 3 selected; the do/while(false) lets that case
            // break out before IsSelectable is asked. In single-select mode the limit is not
            // checked here, so other cells stay tappable for switching.
            bool selectable = true;
            do
            {
                if (!info.selected)
                {
                    if (_disableCellsWithMaxSelection)
                    {
                        if (_maxSelectableCount >= 2 || _forceMultiSelectMode)
                        {
                            if (_maxSelectableCount <= _selectedDataList.Count)
                            {
                                selectable = false;
                                break;
                            }
                        }
                    }

                    if (!IsSelectable(info.data))
                    {
                        selectable = false;
                    }
                }

            } while (false);

            target.DrawSelection(info.selected, selectable, selectionIndex, changeSelectionFlag);
        }

        /// <summary>
        /// 選択可能かどうか
        /// </summary>
        /// <param name="data">ITEMDATAに渡したデータ</param>
        public abstract bool IsSelectable(ITEMDATA data);
        
        /// <summary>
        /// 表示の再表示
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// ユーザがリストのセルにタップを行ったときに呼ばれる
        /// </summary>
        /// <param name="cell">タップしたcell</param>
        protected void OnClickItemCell(ITEMCELL cell)
        {
            CellInfo info = GetCellInfo(cell);
            // タップ
            _onTapItem.Invoke(cell, info.data);

            // 選択可能数が0なら何もしない
            if (_maxSelectableCount == 0U)
            {
                return;
            }

            // == compares references because ITEMDATA is only constrained to class; -1 means the
            // tapped item is not selected yet.
            int selectionIndex = _selectedDataList.FindIndex(d => d == info.data);
            // 新規に選択を行なう場合、選択可能判定を行ない、false なら処理しない
            if(selectionIndex == -1 && !IsSelectable(info.data))
            {
                // Reached only for a new selection of an unselectable item; items already selected
                // skip the IsSelectable check, so they can still be deselected after becoming
                // unselectable.
                return;
            }

            // Single selection: a tap on a new item replaces the whole selection, and a tap on the
            // selected item clears it only when _allowZeroSelection is set.
            if (_maxSelectableCount == 1 && !_forceMultiSelectMode)
            {
                //複数選択不可能の場合
                if (selectionIndex == -1)
                {
                    //選択していない場合は選択
                    _selectedDataList.Clear();
                    // Only the tapped cell's flag is set here; the flag of the cell that lost its
                    // selection is left to Refresh.
                    info.selected = true;
                    _selectedDataList.Add(info.data);
                }
                else
                {
                    //選択していたら未選択
                    if (!_allowZeroSelection)
                    {
                        return;
                    }

                    _selectedDataList.Clear();
                    info.selected = false;
                }
                Refresh();
                _onChangeSelection.Invoke(_selectedDataList);
            }
            else
            {
                //複数選択可能
                if (selectionIndex == -1)
                {
                    // The limit refuses further selections; e.g. with limit 2 and 2 selected, the
                    // tap returns without any change or event.
                    if (_selectedDataList.Count >= _maxSelectableCount)
                    {
                        return;
                    }
                    info.selected = true;
                    _selectedDataList.Add(info.data); 
                    // The new item's selection index is its position at the end of the list, and
                    // changeSelectionFlag true marks it as a fresh selection before the full
                    // Refresh.
                    DrawCellSelection(cell, info, _selectedDataList.Count - 1, true);
                    Refresh();
                    _onChangeSelection.Invoke(_selectedDataList);
                }
                else
                {
                    // With zero selection disallowed, only the last remaining item cannot be
                    // removed; others still can.
                    if (!_allowZeroSelection)
                    {
                        if (_selectedDataList.Count == 1)
                        {
                            return;
                        }
                    }
                    info.selected = false;
                    // Remove shifts later selections down, so their selection indices change on
                    // the next draw.
                    _selectedDataList.Remove(info.data);

                    Refresh();
                    _onChangeSelection.Invoke(_selectedDataList);
                }
            }
        }
        
        /// <summary>
        /// ユーザがリストのセルを長押ししたときに呼ばれる。
        /// </summary>
        /// <param name="cell">長押したcell</param>
        protected void OnLongTapItemCell(ITEMCELL cell)
        {
            _onLongTapItem.Invoke(cell, GetCellInfo(cell).data);
        }

        protected CellInfo GetCellInfo(ITEMCELL cell)
        {
            // Entries are keyed by cell reference and created on first use with default data,
            // which the owner fills in when it draws the cell; this class only ever adds entries.
            CellInfo info = _cellInfoList.Find(i => i.cell == cell);
            if (info == null)
            {
                info = new CellInfo();
                info.cell = cell;           
                info.selected = false;

                _cellInfoList.Add(info);
            }
            return info;
        }

        [System.Serializable]
        public class SelectEvent : UnityEvent<List<ITEMDATA>>
        {
        }

        [System.Serializable]
        public class TapEvent : UnityEvent<ITEMCELL, ITEMDATA>
        {
        }

        // Listと連動して生成されたセルに対して管理を行なう
        protected class CellInfo
        {
            public ITEMCELL cell;
            public ITEMDATA data;
            public bool selected;
        }
    }
}
