/*
 * Runs a popup that raises the card limit with gems, bought in whole sets. Refresh shows the card
 * limit and gem count before and after buying _setsToBuy sets. It enables plus only while one more
 * set is affordable and under limit_count, enables minus only above one set, and rebinds every
 * button. Plus and minus change the count and then call Refresh again. OK runs Exchange, which
 * posts the shop ID, the set count and the cost to ExchangeFinishApi; on success it shows a done
 * alert whose OK hides the popup and then calls callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseGem
{
    public class ExchangeCardLimitPopup : PopupBase
    {
        [Header("Button")]
        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _plusButton;

        [SerializeField]
        private Button _minusButton;

        [Header("Label")]
        [SerializeField]
        private Text _cardLimitBeforeText;

        [SerializeField]
        private Text _gemBeforeText;

        [SerializeField]
        private Text _cardLimitAfterText;

        [SerializeField]
        private Text _gemAfterText;

        /// <summary>交換セット数</summary>
        private int _setsToBuy = 1;

        /// <summary>
        /// Handlers are bound only here, so Refresh must run before the buttons are used. Without
        /// playerData, the labels and button states keep their old values, but the handlers are
        /// still bound.
        /// </summary>
        public void Refresh(ExchangeShopItemDto itemData, System.Action callback)
        {
            PlayerData player = SingletonBehaviour<ContentsDataManager>.Instance.playerData;

            if(player != null)
            {
                _cardLimitBeforeText.text = player.card_limit.ToString();
                _gemBeforeText.text = ItemManager.gem_count.ToString();
                // For example, with card_limit 100, give_count 5 and two sets, the after label
                // shows 110; with 300 gems and cost_count 50, the gem label shows 200.
                _cardLimitAfterText.text = (player.card_limit + itemData.give_count * _setsToBuy).ToString();
                _gemAfterText.text = (ItemManager.gem_count - itemData.cost_count * _setsToBuy).ToString();
                // For example, with 300 gems, cost_count 50 and 5 sets, the next set needs
                // 6×50=300, which fits, so plus stays on only if limit_count is above 5.
                _plusButton.interactable = itemData.cost_count * (_setsToBuy + 1) <= ItemManager.gem_count && _setsToBuy < itemData.limit_count;
                _minusButton.interactable = _setsToBuy > 1;
            }

            _okButton.onClick.RemoveAllListeners();
            _okButton.onClick.AddListener(() =>
            {
                StartCoroutine(Exchange(itemData, callback));
            });

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });

            _plusButton.onClick.RemoveAllListeners();
            _plusButton.onClick.AddListener(() =>
            {
                // The pre-increment changes the field first, and Min then caps the result at
                // limit_count before the labels are redrawn.
                _setsToBuy = System.Math.Min(itemData.limit_count, ++_setsToBuy);
                Refresh(itemData, callback);
            });

            _minusButton.onClick.RemoveAllListeners();
            _minusButton.onClick.AddListener(() =>
            {
                // The pre-decrement changes the field first, and Max then keeps the count at 1 or
                // more.
                _setsToBuy = System.Math.Max(1, --_setsToBuy);
                Refresh(itemData, callback);
            });
        }
        private IEnumerator Exchange(ExchangeShopItemDto itemData, System.Action callback)
        {
            ExchangeFinishApi exchangeFinishApi = new ExchangeFinishApi();
            // cost_type goes out as its enum name. count is the number of sets, and cost_count is
            // the cost of one set rather than the total.
            exchangeFinishApi.AddPostParameter(new { m_exchange_shop_id = itemData.m_exchange_shop_id, count = _setsToBuy, cost_type = itemData.cost_type.ToString(), cost_count = itemData.cost_count });
            bool succeeded = false;
            // The response body is not read here, and only the success flag is kept.
            yield return exchangeFinishApi.ConnectAndWait<ExchangeFinishDto>((suc, dto) =>
            {
                succeeded = suc;
            });

            // If the request fails, the popup stays open and this code shows no message.
            if (!succeeded)
            {
                yield break;
            }
            //交換完了アラート
            AlertManager.ShowConfirmAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_card_limit"),
                () =>
                {
                    // callback runs inside the hide callback, so it comes after the done alert is
                    // confirmed and the popup starts to hide.
                    HideAndDestroySelf(() =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                },
                UpperViewLayer.Alert,
                AlertManager.SizeType.Small);
        }

        /// <summary>
        /// スマホ戻るキータップ対応
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key runs the close button's listener, so it closes the popup without
            // exchanging anything.
            base.OnClickBackKey();

            if(_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
