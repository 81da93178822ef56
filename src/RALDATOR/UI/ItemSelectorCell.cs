using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UI
{
    /// <summary>
    /// ItemSelectorのアイテム表示の管理クラス
    /// </summary>
    public abstract class ItemSelectorCell<ITEMDATA> : ItemListerCell<ITEMDATA>
        where ITEMDATA : class
    {
        /// <summary>
        /// 選択状態表示を行う。
        /// </summary>
        /// <param name="selected">選択中の場合はtrue</param>
        /// <param name="selectable">選択可能な場合はtrue</param>
        /// <param name="selectionIndex">選択した順番 0〜</param>
        /// <param name="changeSelectionFlag">true = 現在選択中アイテムが切り替わった時, 新規選択時 false = ListViewのRefresh発動時</param>
        public abstract void DrawSelection(bool selected, bool selectable, int selectionIndex, bool changeSelectionFlag);
        
        public UnityEvent onClick
        {
            get { return _onClick; }
        }

        public UnityEvent onLongTap
        {
            get { return _onLongTap; }
        }

        /// <summary>
        /// These are not serialized. Listeners must be added in code, as the selector does when it
        /// creates cells.
        /// </summary>
        private UnityEvent _onClick = new UnityEvent();
        private UnityEvent _onLongTap = new UnityEvent();
    }
}
