/*
 * Base component for a single list cell: StartDrawData stores the data and runs the subclass's
 * DrawData coroutine, stopping any earlier run first so that only one draw runs per cell at a
 * time.
 */
using UnityEngine;
using System.Collections;

namespace RALDATOR.UI
{
    /// <summary>
    /// ItemListerのアイテム表示の管理クラス
    /// </summary>
    public abstract class ItemListerCell<ITEMDATA> : MonoBehaviour
    {
        /// <summary>
        /// データからの表示を開始する
        /// </summary>
        public void StartDrawData(ITEMDATA data)
        {
            _currentData = data;
            if (_playingCoroutine != null)
            {
                StopCoroutine(_playingCoroutine);
            }
            // Unity cannot start coroutines on an inactive object, so an inactive cell keeps the
            // data but draws nothing until StartDrawData is called again.
            if (gameObject.activeSelf)
            {
                _playingCoroutine = StartCoroutine(DrawData(data));
            }
        }

        /// <summary>
        /// データから表示を開始する 継承先で任意のデータ表示を行う
        /// </summary>
        /// <param name="data">データ</param>
        protected abstract IEnumerator DrawData(ITEMDATA data);
        protected ITEMDATA _currentData = default(ITEMDATA);
        protected Coroutine _playingCoroutine;

        public ITEMDATA currentData
        {
            get { return _currentData; }
        }
    }
}
