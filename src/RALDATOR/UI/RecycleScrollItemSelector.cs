/*
 * Connects the item-selector base to a RecycleGridScroll, so only the pooled cells ever draw data.
 * Init subscribes to the grid's events. When a cell is created, its click and long-tap handlers
 * are wired once per pooled object. Each time a cell appears, it is bound to the data at the given
 * index and its selection state is redrawn. CreateCells only passes the count to the grid, and
 * Refresh redraws the cells currently in the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace RALDATOR.UI
{
    public abstract class RecycleScrollItemSelector<ITEMCELL, ITEMDATA> : ItemSelectorBase<ITEMCELL, ITEMDATA>
		where ITEMCELL : ItemSelectorCell<ITEMDATA>
		where ITEMDATA : class
    {
		#region Field
		[SerializeField]
		protected RecycleGridScroll _recycleGridScroll;
        #endregion
        #region Method
        protected RecycleScrollItemSelector(){
		}
		protected override void Init(){
			//対象のセルが出現したときの設定
			_recycleGridScroll.onCreateItem.AddListener((GameObject itemObject) => {
				var cell = itemObject.GetComponent<ITEMCELL>();
				if(cell == null) return;
				OnCreateCell(cell);
				cell.onClick.AddListener(() => OnClickItemCell(cell));
				cell.onLongTap.AddListener(() => OnLongTapItemCell(cell));
			});
			//対象のセルが表示されたときの表示更新
			_recycleGridScroll.onAppearItem.AddListener((int index, GameObject itemObject) => {
				// Returns early, leaving the cell unchanged, when there is no data list or the
				// index is beyond its end.
				if(_currentDataList == null || _currentDataList.Count <= index) return;
				var cell = itemObject.GetComponent<ITEMCELL>();
				if(cell == null) return;
				var cellInfo = GetCellInfo(cell);
				cellInfo.data = _currentDataList[index];
				cell.StartDrawData(cellInfo.data);
				if(_selectedDataList != null) {
					// Selection is matched by reference, since ITEMDATA is constrained to class.
					// selectIndex is the item's position in the selection list, or −1 if it is not
					// selected.
					var selectIndex = _selectedDataList.FindIndex(d => d == _currentDataList[index]);
					cellInfo.selected = selectIndex != -1;
					DrawCellSelection(cell, cellInfo, selectIndex, false);
				}
			});
		}

		protected override void CreateCells(List<ITEMDATA> dataList) {
			// Only the count is passed; cells receive their data later through onAppearItem.
			_recycleGridScroll.Show(dataList.Count);   //個数を渡して表示
		}

		public override void Refresh(){
			var currentItemList = _recycleGridScroll.GetItemList();
			if(currentItemList == null) return;
			foreach(var itemObject in currentItemList){
				var cell = itemObject.GetComponent<ITEMCELL>();
				if(cell == null) continue;
				var cellInfo	= GetCellInfo(cell);
				// Cells that have never been bound to data are skipped.
				if(cellInfo.data == null) continue;
				cell.StartDrawData(cellInfo.data);
				//selected情報を再描画
				var selectIndex	= _selectedDataList.FindIndex(d => d == cellInfo.data);
				var wasSelected	= cellInfo.selected;
				cellInfo.selected = selectIndex != -1;
				DrawCellSelection(cell, cellInfo, selectIndex, wasSelected != cellInfo.selected);
			}
		}
		protected override ITEMCELL GetCellByIndex_Inner(int index){
			// Looks up the pooled object that was last drawn with this index.
			var itemObject	= _recycleGridScroll.GetChildByIndex(index);
			return itemObject.GetComponent<ITEMCELL>();
		}

		public virtual void ResetPosition(){
			_recycleGridScroll.ResetPosition();
		}
        #endregion
	}
}
