/*
 * Fills the exchange tab of the shop. It takes a preloaded ShopListDto, or fetches one from
 * ShopListApi when none is given. It then shows either an empty message or the list of exchange
 * shop groups, and reports the DTO it used to the optional callback.
 */
using System;
using System.Collections;
using RALDATOR.UpperView;
using UnityEngine;

namespace Quaritro.Shop.ShopExchangeItem
{ 
    public class ShopExchangeItemController : MonoBehaviour
    {
        [SerializeField] private GameObject _emptyText;
        [SerializeField] private ShopExchangePopLister _itemLister;

        /// <param name="dto">ShopListで取得したdtoを入れるとAPIを叩かない</param>
        public IEnumerator InitializeCoroutine(ShopListDto dto, Action<ShopListDto> onRefreshComplete = null)
        {
            // The lister stays hidden until data is confirmed, so stale rows never show on
            // failure.
            _itemLister.gameObject.SetActive(false);
            
            if (dto == null)
            {
                var success = false;
                yield return new ShopListApi().ConnectAndWait<ShopListDto>((s, d) =>
                {
                    success = s;
                    dto = d;
                });
                if (!success)
                {
                    // A failed request ends the coroutine quietly, with the lister still hidden.
                    yield break;
                }
            }
            
            // A response with no shop section is reported and the user is sent back to the shop
            // list scene.
            if (dto == null || dto.shop == null)
            {
                ErrorReportApi.SendClientErrorReport("necessary data is empty, could not initialize exchange item");
                SceneTransitionManager.GotoScene(SceneType.ShopList);
                yield break;
            }

            // 商品が並んでいない場合
            if (dto.shop.exchange_item == null || dto.shop.exchange_item.Count == 0)
            {
                _emptyText.SetActive(true);
                yield break;
            }

            // リストにデータを入れる
            _emptyText.SetActive(false);
            // onRefreshComplete fires only on this populated path, not on the empty or error
            // paths.
            _itemLister.gameObject.SetActive(true);
            RefreshShopList(dto.shop.exchange_item);
            if (onRefreshComplete != null)
            {
                onRefreshComplete(dto);
            }
        }
        
        private void RefreshShopList(System.Collections.Generic.List<ShopExchangeItemDto> dto)
        {
            _itemLister.SetItemList(dto);
        }
    }
}
