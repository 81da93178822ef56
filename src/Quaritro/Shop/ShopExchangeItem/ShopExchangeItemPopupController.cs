/*
 * Popup listing the products of one exchange shop group, with its end date and the player's cost
 * currencies. Initialize wires the lister's onExchangeItem to re-request the group through
 * ShopExchangeListApiConnectHelper and call Initialize again with the result. After any exchange
 * the whole popup redraws with the same group id and close callback. Close and back key both hide
 * and destroy the popup, but only the close button runs onClose.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangeItemPopupController : PopupBase
    {
        [SerializeField] GameObject _limitDateBase;
        [SerializeField] Text _limitDateText;
        [SerializeField] GameObject _emptyText;
        [SerializeField] Transform _costGrid;
        [SerializeField] ShopExchangeItemCost _costPrototype;
        [SerializeField] ShopExchangeItemLister _itemLister;
        [SerializeField] Button _buttonClose;

        /// <summary>
        /// This is stored for the refresh callback, which re-requests the same group after an
        /// exchange.
        /// </summary>
        private int _shopGroupId;

        public void Initialize(ShopExchangeListDto dto, int shopGroupId, Action onClose)
        {
            // Assigned before RefreshItemList so cells created by SetItemList receive it.
            _itemLister.onExchangeItem = () =>
            {
                StartCoroutine(ShopExchangeListApiConnectHelper.ConnectAndWait(_shopGroupId, (ShopExchangeListDto result) =>
                    {
                        Initialize(result, _shopGroupId, onClose);
                    }
                ));
            };
            _buttonClose.onClick.AddSingleListener(() =>
                {
                    HideAndDestroySelf(() =>
                    {
                        if (onClose != null)
                        {
                            onClose();
                        }
                    });
                }
            );
            // The prototype is only a template; clones made in RefreshItemList are activated one
            // by one.
            _shopGroupId = shopGroupId;
            _costPrototype.gameObject.SetActive(false);

            // A null response leaves the previous contents as they were, though the callbacks
            // above are already rebound.
            if (dto == null || dto.shop == null)
            {
                return;
            }

            // A group with no items hides the date and lister and shows the empty message instead.
            var isEmpty = dto.shop.item_list == null || dto.shop.item_list.Count == 0;
            _limitDateBase.SetActive(!isEmpty);
            _itemLister.gameObject.SetActive(!isEmpty);
            _emptyText.gameObject.SetActive(isEmpty);

            if (isEmpty)
            {
                return;
            }

            RefreshItemList(dto.shop);

            // 見切れる為スクロールバーを下げる例外処理
            Observable
            .Timer(TimeSpan.FromSeconds(0.1f))
            .Subscribe(_ =>
            {
                // After a 0.1 second delay the scroll view is set to 1.0, the top of a Unity
                // ScrollRect. AddTo ties the timer to this component, so it is disposed if the
                // popup is destroyed first.
                _itemLister
                .GetComponent<ScrollRect>()
                .verticalNormalizedPosition = 1.0f;
            })
            .AddTo(this);
        }

        private void RefreshItemList(ShopExchangeItemDto dto)
        {
            // The date line shows only when the group has an end date.
            _limitDateBase.SetActive(dto.limit_end_date.HasValue);
            if (dto.limit_end_date.HasValue)
            {
                _limitDateText.text = StringUtil.FormatEndDate(dto.limit_end_date.Value, ExternalTextController.Instance.GetText("exchange_limit_label"), ExternalTextController.Instance.GetText("highlight_color_pink"));
            }
            // Old cost rows are destroyed first, so a redraw after an exchange does not duplicate
            // them.
            foreach (Transform child in _costGrid)
            {
                Destroy(child.gameObject);
            }

            // A null cost list simply yields no cost rows.
            if (dto.cost_item_list != null)
            {
                foreach (var cost_item in dto.cost_item_list)
                {
                    var cost = Instantiate(_costPrototype, _costGrid);
                    cost.InitializeFromCostItem(cost_item);
                    cost.gameObject.SetActive(true);
                }
            }

            _itemLister.SetItemList(dto.item_list);
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            // Unlike the close button, the back key destroys the popup without calling onClose.
            HideAndDestroySelf();
        }
    }
}
