/*
 * Fills the gem charge tab. Awake starts a coroutine that wires the history button to open
 * ShopChargeGemHistoryPopup, waits for ShopListApi, and hands the payment_gem item list to the
 * list view. If the request fails, the view is never filled.
 */
using Quaritro.Common;
using Quaritro.Shop.ShopChargeGemHistory;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopChargeGem
{
    public class ShopChargeGemController : MonoBehaviour
    {
        /// <summary>購入履歴ポップアップのPrefab</summary>
        [SerializeField]
        private ShopChargeGemHistoryPopup pfPopup;

        /// <summary>購入履歴ボタン</summary>
        [SerializeField]
        private Button pbBuyHistory;

        /// <summary>ジェム一覧</summary>
        [SerializeField]
        private ItemListerView _itemListerView;

        private List<PaymentShopItemDto> _items = new List<PaymentShopItemDto>();


        private void Awake()
        {
            StartCoroutine(_Awake());
        }

        /// <summary>
        /// 非同期的に呼び出したいため、IEnumeratorメソッドを登録しcoroutine実行する。
        /// </summary>
        private IEnumerator _Awake()
        {
            //ボタンイベントアタッチ
            pbBuyHistory.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<ShopChargeGemHistoryPopup>(pfPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            });

            //ShopListApiレスポンスでジェム商品一覧を取得する。

            ShopListDto Dto = null;
            bool succeeded = false;
            // The callback copies the outcome into locals, which are checked once the yielded wait
            // ends.
            yield return new ShopListApi().ConnectAndWait<ShopListDto>((suc, dto) =>
            {
                succeeded = suc;
                Dto = dto;
            });
            if(!succeeded)
            {
                yield break;
            }

            // The item_list reference from the response is stored in _items and passed to the view
            // unchanged.
            _items = Dto.shop.payment_gem.item_list;
            _itemListerView.SetItemList(_items);
        }
    }
}
