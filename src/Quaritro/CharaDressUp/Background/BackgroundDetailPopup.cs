/*
 * Shows a popup with one cell per background. SetData clones the prototype cell under the layout
 * for each entry and gives every clone a callback that closes and destroys the popup. The close
 * button and the hardware back key both lead to that same close path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// 背景詳細ポップアップ
    /// </summary>
    public class BackgroundDetailPopup : PopupBase
    {
        [SerializeField]
        private Button _closeButton;
        
        [SerializeField]
        private Transform _layout;

        /// <summary>Cell Prototype</summary>
        [SerializeField]
        private BackgroundDetailCell _cellPrototype;

        #region MonoBehaviour functions

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Awake()
        {
            _closeButton.onClick.AddListener(() => HideAndDestroySelf());
        }

        #endregion

        /// <summary>
        /// データをセットして表示する
        /// </summary>
        /// <param name="dataList"></param>
        public void SetData(List<BackgroundItemCell.BackgroundGroupDto.BackgroundDto> dataList)
        {
            dataList.ForEach(data =>
                             {
                                 var obj = Instantiate(_cellPrototype, _layout);
                                 obj.DrawCell(data, () => HideAndDestroySelf());
                             });

            // The prototype is hidden only after cloning. Clones made while it is active start
            // active, and hiding it first would make every copy inactive.
            _cellPrototype.gameObject.SetActive(false);
        }

        /// <summary>
        /// ハードウェアの戻るキーが押された時
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            
            if (_closeButton != null)
            {
                // This reuses the listener added in Awake, so the back key ends in
                // HideAndDestroySelf just like a tap.
                _closeButton.onClick.Invoke();
            }
        }
    }
}
