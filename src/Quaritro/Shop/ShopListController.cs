/*
 * Runs the shop scene. It fetches the shop list once on entry, picks the first tab, fills the gem
 * balance labels, and hands the resulting ShopListDto to the tab controller and the per-tab
 * sub-controllers. The instance is exposed through the static Main, so cells can check spending
 * limits against its Dto. A tab switch stops three controllers' BGM, activates the chosen
 * CanvasGroup, lets its sub-controller refresh Dto where one exists, then fades from
 * _currentActiveShop, which must be set before the first switch. Store purchase checks run only
 * once a birthday is registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Shop.ShopExchangeGem;
using Quaritro.Shop.ShopExchangeItem;
using Quaritro.Shop.ShopLimited;
using Quaritro.Shop.ShopUseMedal;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Shop
{
    /// <summary>
    /// Shop sample用のコントローラー.
    /// </summary>
    public class ShopListController : SceneControllerBase
    {
        #region GameObjects
        [SerializeField, Header("GameObjects")]
        private CanvasGroup _shopLimited;
        [SerializeField]
        private CanvasGroup _shopChargeGem;
        [SerializeField]
        private CanvasGroup _shopUseGem;
        [SerializeField]
        private CanvasGroup _shopUseMedal;
        [SerializeField]
        private CanvasGroup _exchangeItemCanvas;
        [SerializeField]
        private CanvasGroup _exchangeEventCanvas;
        #endregion

        #region Texts
        [SerializeField, Header("Texts")]
        private List<Text> _purchaseGemLabel;
        [SerializeField]
        private List<Text> _freeGemLabel;
        #endregion

        #region Buttons
        [SerializeField, Header("Buttons")]
        private List<Button> _legalTermsButton;
        #endregion

        #region SubControllers
        [SerializeField, Header("SubControllers")]
        private ShopListTabController _shopListTabController;
        [SerializeField]
        private LimitedItemListerView _limitedItemListerView;
        [SerializeField]
        private ShopExchangeGemController _exchangeGemController;
        [SerializeField]
        private ShopUseMedalController _shopUseMedalController;
        [SerializeField]
        private ShopExchangeItemController _exchangeItemController;
        [SerializeField]
        private ShopExchangeEventController _exchangeEventController;
        #endregion

        #region Popup
        [SerializeField, Header("Popup")]
        private ShopBirthdayInputPopup _shopBirthdayInputPopup;
        #endregion

        #region Prope
        /// <summary>
        /// Set at the very start of OnEnterScene, before the base call, and read statically by item
        /// cells; it refers to the latest instance that entered.
        /// </summary>
        public static ShopListController Main { get; private set; }
        /// <summary>
        /// Null until the shop list request completes. Several tab callbacks replace it with the
        /// DTO their sub-controller returns.
        /// </summary>
        public ShopListDto Dto { get; private set; }
        #endregion

        #region Privates
        /// <summary>
        /// With zero duration the tab fade acts as a swap, but the sequence is still used so that
        /// its completion callback does the panel bookkeeping.
        /// </summary>
        private const float FadeTime = 0.0f;

        /// <summary>
        /// The CanvasGroup currently shown. ChangeTabDoFade reads it without a null check, so
        /// SetCurrentActiveShop must run before any tab switch.
        /// </summary>
        private CanvasGroup _currentActiveShop;
        /// <summary>
        /// Medal sub-tab from the scene parameters, or null when the scene opened without them; it
        /// is passed to the medal controller on each selection.
        /// </summary>
        private TabType? _useMedalTabType;
        private NavigationController _navigator;
        #endregion

        #region Private Methods
        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <returns>遷移シーケンス</returns>
        public override IEnumerator OnEnterScene()
        {
            // Assigned before anything else so the static accessor is available while the rest of
            // entry runs.
            Main = this;
            yield return base.OnEnterScene();

            _navigator = NavigationController.Instance;
            _navigator.SetBackButtonCallback(() => SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack));

            bool succeeded = false;
            // The callback stores the success flag and the DTO. On failure, entry stops here and
            // leaves the tabs, labels and birthday check unset.
            yield return new ShopListApi().ConnectAndWait<ShopListDto>((suc, dto) =>
            {
                succeeded = suc;
                this.Dto = dto;
            });
            if (!succeeded)
            {
                yield break;
            }

            // 規約ボタンの登録
            foreach (var legalTermButton in this._legalTermsButton)
            {
                legalTermButton.onClick.AddListener(() =>
                {
                    WebviewPopupManager.Show(ExternalTextController.Instance.GetText("legal_terms_uri"), ExternalTextController.Instance.GetText("legal_terms_popup_title"), true);
                });
            }

            // Scene parameters decide the first tab when present. Otherwise the limited tab opens
            // if at least one limited item is not sold out, and charge_gem opens in every other
            // case, e.g. a limited list whose items are all sold out.
            var p = (ShopListSceneParams) SceneTransitionManager.currentSceneParam;
            ShopDisplayType initialShopType;
            if (p != null)
            {
                initialShopType = p.DisplayType;
            }
            else if (this.Dto.shop.payment_limit.item_list != null && this.Dto.shop.payment_limit.item_list.Count > 0)
            {
                var paymentList = this.Dto.shop.payment_limit.item_list.Where(i => !i.IsOutOfStock).ToList();
                if (paymentList != null && paymentList.Count > 0)
                {
                    initialShopType = ShopDisplayType.shop_limited;
                }
                else
                {
                    initialShopType = ShopDisplayType.charge_gem;

                }
            }
            else
            {
                initialShopType = ShopDisplayType.charge_gem;
            }

            // Kept for later medal tab selections; null when no scene parameters were given.
            _useMedalTabType = p?.UseMedalType;

            // 所持量を取得して画面にSet
            foreach (var p_gemLabel in this._purchaseGemLabel)
            {
                // Each paid-gem label shows the count of gem_purchase items with comma grouping.
                p_gemLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(ItemType.gem_purchase));
            }

            foreach (var f_gemLabel in this._freeGemLabel)
            {
                // The free gem label adds the counts of the three free gem types.
                f_gemLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(ItemType.gem_handout) + ItemManager.CountOwnItems(ItemType.gem_addition) + ItemManager.CountOwnItems(ItemType.gem_reward));
            }

            // Sets _currentActiveShop before the tab controller is initialized, so the first fade
            // has a panel to fade from.
            SetCurrentActiveShop(initialShopType);

            // OnTabButtonClick is handed over as the tab selection callback, together with the
            // first tab and the loaded DTO.
            this._shopListTabController.Initialize(initialShopType, OnTabButtonClick, this.Dto);


            // 生年月日を未登録の場合　ショップ一覧の入った時に表示
            if (!Dto.shop_status.is_regist_birthday)
            {
                var popup = UpperViewManager.CreateAndShow(_shopBirthdayInputPopup);
                // The popup's completed flag is written back into Dto first, because OnAppearScene
                // reads is_regist_birthday to decide whether to check purchases. An incomplete
                // entry ends here without a purchase check.
                popup.Init((completed, birthday) =>
                {
                    this.Dto.shop_status.is_regist_birthday = completed;
                    if (!completed)
                    {
                        return;
                    }

                    // 20歳未満または年齢不明
                    if (!this.Is20YearOldOrOver(birthday))
                    {
                        // Whether the user agrees or declines the underage notice, CheckPurchased
                        // runs in the end; declining first shows an extra confirmation that must
                        // be dismissed.
                        AlertManager.ShowYesNoAlert(
                            ExternalTextController.Instance.GetText("shop_alert_to_underage_title"),
                            ExternalTextController.Instance.GetText("shop_alert_to_underage_message"),
                            ExternalTextController.Instance.GetText("common_button_yes"),
                            ExternalTextController.Instance.GetText("common_button_no"),
                            (isAgreed) =>
                            {
                                if (isAgreed)
                                {
                                    StartCoroutine(this.CheckPurchased());
                                }
                                else
                                {
                                    AlertManager.ShowConfirmAlert(
                                        ExternalTextController.Instance.GetText("confirm_popup_title"),
                                        ExternalTextController.Instance.GetText("shop_alert_to_underage_message_attention"),
                                        () =>
                                        {
                                            StartCoroutine(this.CheckPurchased());
                                        },
                                        UpperViewLayer.Alert,
                                        AlertManager.SizeType.Small
                                    );
                                }
                            },
                            UpperViewLayer.Alert,
                            AlertManager.SizeType.Small,
                            true);
                    }
                    else
                    {
                        // Users at or over twenty go straight to the purchase check.
                        StartCoroutine(this.CheckPurchased());
                    }
                });
            }
        }

        /// <summary>
        /// Ons the appear scene.
        /// </summary>
        /// <returns>遷移シーケンス.</returns>
        public override IEnumerator OnAppearScene()
        {
            // スキップしないとサーバーに課金済み情報を送りまくって泣かれる
            if (this.Dto == null || this.Dto.shop_status == null || !Dto.shop_status.is_regist_birthday)
            {
                yield break;
            }
            // Runs on every appearance once a birthday is on record, and the appearance sequence
            // waits for the check to finish.
            yield return CheckPurchased();
        }

        private void OnTabButtonClick(ShopDisplayType displayType)
        {
            // BGM from the gem, medal and event controllers is stopped first, so the previous
            // tab's track does not keep playing.
            this._exchangeGemController.StopBgm();
            this._shopUseMedalController.StopBgm();
            this._exchangeEventController.StopBgm();

            // The description key is built from the enum name, e.g. charge_gem gives
            // scene_description_charge_gem.
            var titleKey = "scene_description_" + displayType;
            switch (displayType)
            {
                case ShopDisplayType.shop_limited:
                    _navigator.SetDescription(ExternalTextController.Instance.GetText(titleKey));
                    OnSelectShopLimited();
                    break;
                case ShopDisplayType.charge_gem:
                    _navigator.SetDescription(ExternalTextController.Instance.GetText(titleKey));
                    OnSelectedChargeGem();
                    break;
                case ShopDisplayType.exchange_gem:
                    _navigator.SetDescription(ExternalTextController.Instance.GetText(titleKey));
                    OnSelectedUseGem();
                    break;
                case ShopDisplayType.exchange_medal:
                    // The medal and event tabs show an empty description instead of a looked-up
                    // text.
                    _navigator.SetDescription(string.Empty);
                    OnSelectedUseMedal();
                    titleKey += "_" + (this._useMedalTabType ?? TabType.Card);
                    break;
                case ShopDisplayType.exchange_item:
                    _navigator.SetDescription(ExternalTextController.Instance.GetText(titleKey));
                    OnSelectedExchangeItem();
                    break;
                case ShopDisplayType.events:
                    _navigator.SetDescription(string.Empty);
                    OnSelectedExchangeEvent();
                    break;
                default:
                    // Any display type not listed here throws.
                    throw new SystemException("StrangeShopTab...");
            }
        }

        private void OnSelectShopLimited()
        {
            _shopLimited.gameObject.SetActive(true);
            // Sold-out items are filtered out before display. The empty-state text appears both
            // when the server list is empty and when every item is sold out, e.g. two items both
            // at their limit.
            if (this.Dto.shop.payment_limit.item_list == null || this.Dto.shop.payment_limit.item_list.Count == 0)
            {
                this._limitedItemListerView.DisplayForNoItem(true);
            }
            else
            {
                var paymentList = this.Dto.shop.payment_limit.item_list.Where(i => !i.IsOutOfStock).ToList();
                this._limitedItemListerView.DisplayForNoItem(paymentList == null || paymentList.Count == 0);
                _limitedItemListerView.SetItemList(paymentList);
            }
            ChangeTabDoFade(_shopLimited, () =>
            {
                _navigator.SetTitle(ExternalTextController.Instance.GetText("shop_title_payment"));
            });
        }

        private void OnSelectedChargeGem()
        {
            _shopChargeGem.gameObject.SetActive(true);
            // Charge gem has no sub-controller refresh; it only switches the panel and sets the
            // payment title.
            ChangeTabDoFade(_shopChargeGem, () =>
            {
                _navigator.SetTitle(ExternalTextController.Instance.GetText("shop_title_payment"));
            });
        }

        private void OnSelectedUseGem()
        {
            _shopUseGem.gameObject.SetActive(true);

            // The fade waits until the gem controller's coroutine reports back with a refreshed
            // DTO, which replaces Dto first. No title is set for this tab here.
            StartCoroutine(this._exchangeGemController.InitializeCoroutine(Dto, dto =>
            {
                Dto = dto;
                ChangeTabDoFade(_shopUseGem);
            }));
        }


        private void OnSelectedUseMedal()
        {
            this._shopUseMedal.gameObject.SetActive(true);

            // Called directly rather than as a coroutine. The medal controller gets the stored
            // sub-tab, and its callback replaces Dto before fading.
            this._shopUseMedalController.Initialize(Dto, this._useMedalTabType, dto =>
            {
                Dto = dto;
                ChangeTabDoFade(this._shopUseMedal);
            });
        }
        /// <summary>
        /// Ons the selected exchange item.
        /// </summary>
        private void OnSelectedExchangeItem()
        {
            _exchangeItemCanvas.gameObject.SetActive(true);

            // Unlike the other exchange tabs, Dto is replaced only inside the fade completion
            // callback, after the panels have swapped.
            StartCoroutine(this._exchangeItemController.InitializeCoroutine(Dto, dto =>
            {
                ChangeTabDoFade(_exchangeItemCanvas, () =>
                {
                    Dto = dto;
                    _navigator.SetTitle(ExternalTextController.Instance.GetText("shop_title_exchange"));
                });
            }));
        }

        /// <summary>
        /// Ons the selected exchange event.
        /// </summary>
        private void OnSelectedExchangeEvent()
        {
            _exchangeEventCanvas.gameObject.SetActive(true);

            // Dto is replaced as soon as the event controller reports back; then the fade runs and
            // the exchange title is set.
            StartCoroutine(this._exchangeEventController.InitializeCoroutine(Dto, dto =>
            {
                Dto = dto;
                ChangeTabDoFade(_exchangeEventCanvas, () =>
                {
                    _navigator.SetTitle(ExternalTextController.Instance.GetText("shop_title_exchange"));
                });
            }));
        }

        /// <summary>
        /// Fades the current panel out and selectTab in, both at once. Every caller activates
        /// selectTab before calling this.
        /// </summary>
        private void ChangeTabDoFade(CanvasGroup selectTab, Action onComplete = null)
        {
            DOTween.Sequence()
                .Append(this._currentActiveShop.DOFade(0.0f, FadeTime))
                .Join(selectTab.DOFade(1.0f, FadeTime))
                .OnComplete(() =>
                {
                    // When the tab already shown is selected again, both tweens target the same
                    // CanvasGroup, so alpha is forced back to 1. Otherwise the old panel is
                    // deactivated, reset to alpha 0 and replaced as current.
                    if (this._currentActiveShop != selectTab)
                    {
                        this._currentActiveShop.gameObject.SetActive(false);
                        this._currentActiveShop.alpha = 0f;
                        this._currentActiveShop = selectTab;
                    }
                    else
                    {
                        this._currentActiveShop.alpha = 1f;
                    }

                    // onComplete runs after the bookkeeping, so titles are set once the new panel
                    // is current.
                    onComplete?.Invoke();
                })
                .Play();
        }

        private bool Is20YearOldOrOver(DateTime birthday)
        {
            // Adds twenty years to the birthday and compares the result with today's date.
            // Reaching that day exactly counts as twenty or over, since CompareTo of equal dates
            // returns 0.
            var stringDate = birthday.AddYears(20); // today が stringDate を過ぎていたら20歳以上です
            return DateTime.Today.CompareTo(stringDate) >= 0;
        }

        /// <summary>
        /// 初めて表示するショップを設定する
        /// </summary>
        /// <param name="type">ショップの表示方法</param>
        private void SetCurrentActiveShop(ShopDisplayType type)
        {
            // Types not listed leave _currentActiveShop unchanged.
            switch (type)
            {
                case ShopDisplayType.shop_limited:
                    this._currentActiveShop = this._shopLimited;
                    break;
                case ShopDisplayType.charge_gem:
                    this._currentActiveShop = this._shopChargeGem;
                    break;
                case ShopDisplayType.exchange_gem:
                    this._currentActiveShop = this._shopUseGem;
                    break;
                case ShopDisplayType.exchange_medal:
                    this._currentActiveShop = this._shopUseMedal;
                    break;
                case ShopDisplayType.exchange_item:
                    this._currentActiveShop = this._exchangeItemCanvas;
                    break;
                case ShopDisplayType.events:
                    this._currentActiveShop = this._exchangeEventCanvas;
                    break;
            }
        }

        private IEnumerator CheckPurchased()
        {
            // Nothing is checked when the list request failed or returned no shop section.
            if (this.Dto == null || this.Dto.shop == null)
            {
                yield break;
            }

            // Product ids from the gem packs and the limited items go into one list in that order;
            // an id present in both lists appears twice.
            var idList = new List<string>();

            // 有料ガチャ
            if (this.Dto.shop.payment_gem != null && this.Dto.shop.payment_gem.item_list != null)
            {
                foreach (var item in this.Dto.shop.payment_gem.item_list)
                {
                    idList.Add(item.product_id);
                }
            }

            // 期間限定ショップ
            if (this.Dto.shop.payment_limit != null && this.Dto.shop.payment_limit.item_list != null)
            {
                foreach (var item in this.Dto.shop.payment_limit.item_list)
                {
                    idList.Add(item.product_id);
                }
            }

            // Waits for ShopPaymentChecker to process the collected ids before the coroutine ends.
            yield return ShopPaymentChecker.CheckPurchased(idList);
        }
        #endregion
    }
}
