/*
 * Base class for views that show a list of ITEMDATA through ITEMCELL components. SetItemList
 * copies the caller's data into _currentDataList and passes it to the subclass's CreateCells.
 * Index lookups go through GetCellByIndex, which range-checks before delegating to
 * GetCellByIndex_Inner, so subclasses only see valid indices.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALDATOR.UI
{
    /// <summary>
    /// アイテムリスト表示の基底class
    /// </summary>
    public abstract class ItemListerBase<ITEMCELL, ITEMDATA> : MonoBehaviourWithInit
        where ITEMCELL : ItemListerCell<ITEMDATA>
    {
        public List<ITEMDATA> currentDataList
        {
            get { return _currentDataList; }
        }
        
        /// <summary>
        /// Cell の生成後に呼ばれる
        /// </summary>
        protected abstract void OnCreateCell(ITEMCELL cell);

        /// <summary>
        /// 現在の情報を使って Cell を生成し、表示を仕方する。
        /// </summary>
        protected abstract void CreateCells(List<ITEMDATA> dataList);

        /// <summary>
        /// index にあった Cell を取得する。
        /// index は dataList に渡した配列のインデックスと同じ
        /// </summary>
        /// <param name="index">dataListに渡したインデックス</param>
        protected abstract ITEMCELL GetCellByIndex_Inner(int index);

        protected List<ITEMDATA> _currentDataList = new List<ITEMDATA> ();

        public virtual void SetItemList(List<ITEMDATA> dataList)
        {
            // An inactive object is only logged as an error; the list is still stored and the
            // cells are still built.
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Activate this GameObject before SetItemList!");
            }

            // この関数が呼ばれて初めて初期化する
            InitIfNeeded();

            // The caller's elements are copied, so later edits to the passed list do not change
            // what is shown; null or empty input leaves an empty list, and CreateCells still runs
            // so subclasses can clear or hide old cells.
            _currentDataList.Clear();
            if (dataList != null && dataList.Count > 0)
            {
                _currentDataList.AddRange(dataList);
            }

            CreateCells(_currentDataList);
        }

        /// <summary>
        /// 指定したデータが入った Cell を取得する。
        /// </summary>
        /// <param name="data">ITEMDATAに入ってるデータ</param>
        public virtual ITEMCELL GetCellByData(ITEMDATA data)
        {
            if (_currentDataList == null || _currentDataList.Count == 0)
            {
                return null;
            }
            // Data not in the list gives IndexOf -1, which GetCellByIndex turns into null.
            return GetCellByIndex(_currentDataList.IndexOf(data));
        }

        /// <summary>
        /// インデックスを指定してCellを取得する。
        /// </summary>
        public virtual ITEMCELL GetCellByIndex(int index)
        {
            int count = _currentDataList != null ? _currentDataList.Count : 0;
            if (index < 0 || index >= count)
            {
                return null;
            }
            return GetCellByIndex_Inner(index);
        }
    }
}
