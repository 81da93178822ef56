/*
 * Renders one exchange-shop product row and starts the exchange flow when its button is pressed.
 * DrawData first fills the shared labels (cost, end date, remaining count, give count, limit
 * balloon, cost-item icon). It then resets every reward visual and turns on only the ones the give
 * type needs. Last, it rebinds the exchange button to a handler that checks stock, then cost, then
 * opens the card-limit popup or the buy popup. Both popups receive onExchangeItem, which the
 * lister hands to each cell, so the owner can reload after an exchange.
 */
using System;
using System.Collections;
using Quaritro.Card;
using Quaritro.Shop.ShopUseGem;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopExchangeItem
{
    /// <summary>
    /// Cells are reused: DrawData resets every visual and listener it touches, so a row does not
    /// keep state from an earlier product.
    /// </summary>
    public class ShopExchangeItemCell : ItemListerCell<ExchangeShopItemDto>
    {
        [SerializeField] private Text _dateText;
        [SerializeField] private Text _countText;
        [SerializeField] private Text _costText;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _getCountText;
        [SerializeField] private Text _balloonLimitText;
        [SerializeField] private RawImage _receiveItemImage;
        [SerializeField] private RawImage _itemFrameImage;
        [SerializeField] private RawImage _commonIconImage;
        [SerializeField] private RawImage _useItemImage;
        [SerializeField] private RawImage _faceIconImage;
        [SerializeField] private Button _exchangeButton;
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _stopButton;
        [SerializeField] private GameObject _exchangeOn;
        [SerializeField] private GameObject _exchangeOff;
        [SerializeField] private GameObject _receiveItemGrid;
        [SerializeField] private GameObject _getCountGrid;
        [SerializeField] private GameObject _paymentTextObject;
        [SerializeField] private GameObject _balloonLimitObject;
        [SerializeField] private Transform _cardGrid;
        [SerializeField] private ShopBuyItemsPopup _exchangePopup;
        [SerializeField] private BigThumbnailItemController _cardPrototype;
        [SerializeField] private CardDetailController _cardPopup;
        [SerializeField] private ExchangeCardLimitPopup _limitPopup;
        /// <summary>
        /// When false, the item name label stays hidden for the item give type only; story, voice
        /// and card-limit rewards show their name whatever this is set to.
        /// </summary>
        [SerializeField] bool _isDisplayItemName;
        
        /// <summary>
        /// OnStop restores BGM from this name and does nothing while it is empty.
        /// </summary>
        private string _originalBgm = string.Empty;

        /// <summary>
        /// Callers outside the cell can only set this; the cell reads it and passes it on to
        /// whichever exchange popup it opens.
        /// </summary>
        public Action onExchangeItem
        {
            private get;
            set;
        }

        protected override IEnumerator DrawData(ExchangeShopItemDto data)
        {
            _costText.text = data.cost_count.ToString();
            // The date label is optional on the prefab, so its absence is tolerated.
            if (_dateText != null)
            {
                _dateText.text = StringUtil.FormatEndDate(data.end_date);
            }
            // A limit_count of 0 means no limit and shows the infinite text. Otherwise server
            // label text wins over the computed count.
            if (data.limit_count == 0)
            {
                _countText.text = ExternalTextController.Instance.GetText("shop_use_gem_infinit");
            }
            else if (!string.IsNullOrEmpty(data.label_text_remaining))
            {
                _countText.text = data.label_text_remaining;
            }
            else
            {
                // Remaining uses = limit - exchanged, e.g. limit 5 with 2 exchanged shows 3.
                _countText.text = string.Format(ExternalTextController.Instance.GetText("shop_use_gem_times_remaining"), data.limit_count - data.exchange_count);
            }

            _getCountText.text = string.Format(ExternalTextController.Instance.GetText("item_count"), data.give_count);
            // The quantity badge appears only for bundles: give_count 1 hides it, and 3 shows it.
            _getCountGrid.SetActive(data.give_count > 1);

            bool hasBalloonLimitText = !string.IsNullOrEmpty(data.label_text_limit);
            _balloonLimitObject.SetActive(hasBalloonLimitText);
            if (hasBalloonLimitText)
            {
                _balloonLimitText.text = data.label_text_limit;
            }
            
            // The icon is hidden until its texture arrives, so a reused cell never shows the
            // previous product's cost icon.
            _useItemImage.gameObject.SetActive(false);
            TextureLoader.Item.LoadOrDownload(new ExchangeShopCostManager().GetDisplayItemIdFromExchangeShopData(data),
                delegate(Texture2D texture)
                {
                    // The null check covers a missing texture and an image destroyed before the
                    // async load finished.
                    if (null == texture || null == _useItemImage)
                    {
                        return;
                    }
                    _useItemImage.texture = texture;
                    _useItemImage.gameObject.SetActive(true);
                });

            _paymentTextObject.SetActive(data.cost_type == CostType.pay);
            
            // Old card thumbnails are destroyed before the card case can add a new one.
            foreach (Transform child in _cardGrid)
            {
                Destroy(child.gameObject);
            }
            // Every reward visual starts hidden, and each give type below re-enables only the ones
            // it needs.
            _receiveItemGrid.SetActive(false);
            _cardGrid.gameObject.SetActive(false);
            _nameText.gameObject.SetActive(false);
            _playButton.gameObject.SetActive(false);
            _stopButton.gameObject.SetActive(false);
            _faceIconImage.gameObject.SetActive(false);
            _receiveItemImage.gameObject.SetActive(false);
            _commonIconImage.gameObject.SetActive(false);
            var isTypeCardLimit = false;

            // Scale and frame are reset here because the card_limit case shrinks the grid and
            // hides the frame.
            _receiveItemGrid.transform.localScale = Vector2.one;
            _itemFrameImage.enabled = true;
            // give_type arrives as a string. A name that is not a GiveType member skips the switch
            // and leaves every reward visual hidden.
            if (Enum.IsDefined(typeof(GiveType), data.give_type))
            {
                GiveType giveType = (GiveType)Enum.Parse(typeof(GiveType), data.give_type);
                switch (giveType)
                {
                    ///交換アイテム
                    case GiveType.item:
                        _nameText.text = data.MItem.item_name;
                        _nameText.gameObject.SetActive(_isDisplayItemName);
                        TextureLoader.Item.LoadOrDownload(data.give_id, delegate(Texture2D texture)
                        {
                            if (null == texture || null == _receiveItemImage || null == _receiveItemGrid)
                            {
                                return;
                            }
                            _receiveItemImage.texture = texture;
                            _receiveItemImage.gameObject.SetActive(true);
                            _receiveItemGrid.SetActive(true);
                        });
                        break;
                    ///思い出
                    case GiveType.story:
                        // Story rewards use a square icon chosen by story_number, plus a character
                        // face when the route has a character.
                        _nameText.text = data.MSubStory.title;
                        _nameText.gameObject.SetActive(true);
                        TextureLoader.Default.LoadOrDownload($"fes/common/Icon_Square_FesStory_{data.MSubStory.story_number}.png", delegate(Texture2D texture)
                        {
                            if (null == texture || null == _receiveItemImage || null == _receiveItemGrid)
                            {
                                return;
                            }
                            _receiveItemImage.texture = texture;
                            _receiveItemImage.gameObject.SetActive(true);
                            _receiveItemGrid.SetActive(true);
                        });
                        // A character id of 0 means no character, so no face icon is shown.
                        if (0 != data.MSubStory.MSubStoryRoute.m_chara_id)
                        {
                            TextureLoader.CharaFaceIcon.Load(data.MSubStory.MSubStoryRoute.m_chara_id, _faceIconImage);
                            _faceIconImage.gameObject.SetActive(true);
                        }
                        break;

                    ///ボイス
                    case GiveType.voice:
                        _nameText.text = data.MVoice.title;
                        _nameText.gameObject.SetActive(true);
                        // Voice rewards share one generic voice icon. The character face
                        // identifies the speaker.
                        TextureLoader.SpriteCommon.Load("Exchange_Shop_Voice_Icon", _commonIconImage);
                        _commonIconImage.gameObject.SetActive(true);

                        if (0 != data.MVoice.Mchara.m_chara_id)
                        {
                            TextureLoader.CharaFaceIcon.Load(data.MVoice.Mchara.m_chara_id, _faceIconImage);
                            _faceIconImage.gameObject.SetActive(true);
                        }
                        break;

                    ///カード
                    case GiveType.card:
                        // A fresh thumbnail is made from the prototype under the grid that was
                        // emptied above, at 0.8 scale.
                        _cardGrid.gameObject.SetActive(true);
                        var card = Instantiate(_cardPrototype, _cardGrid);
                        card.StartDrawData(new ThumbnailDrawData
                        {
                            m_card_id = data.MCard.m_card_id,
                            limit_break = data.limit_break,
                            display_limit_break_flag = data.display_limit_break_flag,
                            scale = 0.8f,
                            chara_name = data.MCard.MChara.chara_name
                        });
                        // Listeners are cleared before adding, so the thumbnail holds exactly one
                        // click and one long-tap action.
                        card.onClick.RemoveAllListeners();
                        card.onClick.AddListener(() =>
                        {
                            // The detail popup is opened by give_id, not by MCard.m_card_id.
                            var cardPopup = UpperViewManager.CreateAndShow(_cardPopup, UpperViewMode.Popup);
                            cardPopup.Initialize(new CardSummaryDto
                            {
                                m_card_id = data.give_id
                            }, true, null, false, null, false);
                        });

                        card.onLongTap.RemoveAllListeners();
                        // A long tap opens the same card detail popup as a tap.
                        card.onLongTap.AddListener(card.onClick.Invoke);

                        // DrawData does not finish until the thumbnail reports it has loaded.
                        yield return new WaitUntil(() => card._isLoadFinish);
                        break;
                    ///カードのレア上限解放回数
                    case GiveType.card_limit:
                        // The card-limit reward uses a fixed sprite with no item frame, shown at
                        // 80% scale.
                        TextureLoader.SpriteCommon.Load("card_count_limit_break_thumbnail", _receiveItemImage);
                        _receiveItemImage.gameObject.SetActive(true);
                        _receiveItemGrid.SetActive(true);
                        _receiveItemGrid.transform.localScale = new Vector2(0.8f, 0.8f);
                        _itemFrameImage.enabled = false;
                        _nameText.text = ExternalTextController.Instance.GetText("exchange_gem_card_limit_label");
                        _nameText.gameObject.SetActive(true);
                        // This local is captured by the button handler below and sends the click
                        // to the card-limit popup.
                        isTypeCardLimit = true;
                        break;
                }
            }

            // The on/off visuals reflect stock at draw time, while the handler checks
            // data.IsOutOfStock again at click time.
            bool flag = data.IsOutOfStock;
            _exchangeOn.gameObject.SetActive(!flag);
            _exchangeOff.gameObject.SetActive(flag);
            // Clearing first stops a reused cell from stacking handlers and opening several popups
            // per click.
            _exchangeButton.onClick.RemoveAllListeners();
            _exchangeButton.onClick.AddListener(delegate
            {
                // Out-of-stock rows still react to clicks, with a "can't buy more" message for
                // card-limit rewards and the purchase-limit message for everything else.
                if (data.IsOutOfStock)
                {
                    if (isTypeCardLimit)
                    {
                        AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("confirm_popup_title"), ExternalTextController.Instance.GetText("shop_use_gem_cant_buy_more"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    }
                    else
                    {
                        AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("confirm_popup_title"), ExternalTextController.Instance.GetText("shop_alert_purchase_limit_message"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    }
                    return;
                }
                // Owned amount and cost name come from the same cost lookup that chose the cost
                // icon.
                ExchangeShopCostManager exchangeShopCostManager = new ExchangeShopCostManager();
                int haveCount = exchangeShopCostManager.GetHaveCountFromExchangeShopData(data);
                string costName = exchangeShopCostManager.GetCostNameFromExchangeShopData(data);
                bool flag2 = haveCount < data.cost_count;
                // An empty cost name means the cost can't be resolved. It is reported and the
                // click stops there, before any shortage check.
                if (string.IsNullOrEmpty(costName))
                {
                    ErrorReportApi.SendClientErrorReport("cost id is invalid, so could not check item count.");
                    return;
                }
                // Owning 3 of an item that costs 5 triggers this shortage alert, which names the
                // cost item.
                if (flag2)
                {
                    AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("confirm_popup_title"), string.Format(ExternalTextController.Instance.GetText("shop_use_item_shortage_popup_message"), costName), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    return;
                }
                // Card-limit rewards use their own popup via Refresh; every other give type uses
                // the shared buy popup via Init.
                if (isTypeCardLimit)
                {
                    ExchangeCardLimitPopup exchangeCardLimitPopup = UpperViewManager.CreateAndShow(_limitPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    exchangeCardLimitPopup.Refresh(data, onExchangeItem);
                    return;
                }
                var exchangeItemsPopup = UpperViewManager.CreateAndShow(_exchangePopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                exchangeItemsPopup.Init(data, onExchangeItem);
            });
        }
        
        public void OnStop()
        {
            // With no stored BGM there is nothing to restore, so the play/stop buttons are left as
            // they are.
            if (string.IsNullOrEmpty(_originalBgm))
            {
                return;
            }

            _playButton.gameObject.SetActive(true);
            _stopButton.gameObject.SetActive(false);
            SoundManager.BGM.Play(_originalBgm);
        }
    }
}
