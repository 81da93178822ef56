/*
 * Shows the gem purchase history in a popup. Awake starts a coroutine that wires the close button,
 * waits for ShopGemGetHistoryApi, and on success gives gem_get_history_list to the list view. If
 * the request fails, the view is never filled, so its empty placeholder is not toggled either.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopChargeGemHistory
{
    /// <summary>
    /// ShopChargeGemHistoryPopupクラス
    /// </summary>
    public class ShopChargeGemHistoryPopup : PopupBase
    {
        /// <summary>ジェム購入履歴のリスト</summary>
        [SerializeField] private ItemListerView _itemListerView;
        /// <summary>ジェム購入履歴の閉じるボタン</summary>
        [SerializeField] private Button _closeButton;
        /// <summary>ショップ購入した履歴に関する情報のリスト</summary>
        private List<ShopGemGetHistoryDto.GemGetHistory> _items = new List<ShopGemGetHistoryDto.GemGetHistory>();

        private void Awake()
        {
            StartCoroutine(_Awake());
        }

        /// <summary>
        /// 非同期的に呼び出したいため、IEnumeratorメソッドを登録しcoroutine実行する。
        /// </summary>
        private IEnumerator _Awake()
        {
            //clickイベント用
            _closeButton.onClick.AddListener(() =>
            {
                // Closing hides and destroys the popup; it does not return to another scene.
                HideAndDestroySelf();
            });

            //ShopGemGetHistoryApiレスポンスにて、購入履歴データを取得する
            ShopGemGetHistoryDto Dto = null;
            bool succeeded = false;
            yield return new ShopGemGetHistoryApi().ConnectAndWait<ShopGemGetHistoryDto>((suc, dto) =>
            {
                succeeded = suc;
                Dto = dto;
            });
            if (!succeeded)
            {
                yield break;
            }

            // The response list is kept in _items and passed straight to the view, which shows its
            // placeholder when the list has zero rows.
            _items = Dto.gem_get_history_list;
            _itemListerView.SetItemList(_items);
        }

        /// <summary>
        /// スマホ戻るキータップ対応
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key runs the close button's listener, so both paths hide and destroy the
            // popup.
            base.OnClickBackKey();

            if(_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
