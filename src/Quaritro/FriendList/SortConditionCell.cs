/*
 * One toggle row in the sort popup. It sets the same label on both its on and off texts and shows
 * the parent of whichever one matches the toggle state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.FriendList
{
    /// <summary>
    /// ソート条件セル
    /// </summary>
    public class SortConditionCell : MonoBehaviour
    {
        /// <summary>
        /// テキスト：ON
        /// </summary>
        [SerializeField] private Text lbToggleOn;
        
        /// <summary>
        /// テキスト：OFF
        /// </summary>
        [SerializeField] private Text lbToggleOff;

        /// <summary>
        /// トグル操作
        /// </summary>
        [SerializeField] private Toggle tgSelect;

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="isOn">選択状態</param>
        /// <param name="label">表示ラベル</param>
        /// <param name="onValueChanged">値変更時</param>
        public void Set(bool isOn, string label, UnityAction<bool> onValueChanged)
        {
            // Both texts get the same label, so the text stays the same whichever state is shown.
            lbToggleOn.text = label;
            lbToggleOff.text = label;

            // アクション指定時のみ変更操作設定
            if (onValueChanged != null)
            {
                // The caller's handler is attached only when one is supplied. Without one, the
                // toggle changes nothing outside this cell.
                tgSelect.onValueChanged.AddListener(onValueChanged);
                // Every change redraws the on and off parts to match the new state.
                tgSelect.onValueChanged.AddListener(newState => { Refresh(newState); });
            }
            
            // Both listeners are already attached, so if isOn differs from the toggle's current
            // state, setting it here also fires the caller's handler.
            Refresh(isOn);
        }
        
        /// <summary>
        /// IsOn による表示切り替え
        /// </summary>
        /// <param name="newState">表示状態</param>
        private void Refresh(bool newState)
        {
            // Setting isOn to the value it already has raises no event, so the Refresh run from
            // the listener does not call itself again.
            tgSelect.isOn = newState;
            // The parent objects are toggled rather than the texts themselves, so any graphics
            // that share those parents show or hide together.
            lbToggleOn.transform.parent.gameObject.SetActive(newState);
            // The off parent gets the opposite value from the on parent.
            lbToggleOff.transform.parent.gameObject.SetActive(!newState);
        }
    }
}
