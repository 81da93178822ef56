/*
 * Draws one real-money limited-shop item in a list cell and runs its purchase flow. DrawData fills
 * the banner, countdown, price and remaining-count texts, then wires the purchase button to a
 * chain of checks (purchase limit, deadline, monthly spending limit) that must all pass before
 * PurchaseController is called. The deadline is held in _remainTime, which Update lowers each
 * frame and OnApplicationPause lowers by the paused interval. The click handler reads it later, so
 * the countdown state outlives the DrawData call that set it.
 */
using System.Collections;
using Quaritro.Adjust;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopLimited
{
    /// <summary>
    /// 購入可能アイテムセル
    /// </summary>
    public class LimitedItemCell : ItemListerCell<PaymentShopItemDto>
    {
        #region Stucts
        /// <summary>
        /// 画像
        /// </summary>
        [SerializeField, Header("Image")]
        private RawImage _bannerImage;

        /// <summary>
        /// 期間終了までの時間
        /// </summary>
        [SerializeField, Header("Text")]
        private Text _remainTimeText;

        /// <summary>
        /// 価格
        /// </summary>
        [SerializeField]
        private Text _priceText;

        /// <summary>
        /// 保持している購入可能数
        /// </summary>
        [SerializeField]
        private Text _countText;

        /// <summary>
        /// 購入ボタン
        /// </summary>
        [SerializeField, Header("Button")]
        private Button _shopPurchaceButton;

        /// <summary>
        /// 生年月日の登録ポップアップ
        /// </summary>
        [SerializeField, Header("Popup")]
        private ShopBirthdayInputPopup _shopBirthdayInputPopup;

        /// <summary>
        /// 購入関連（決済など）の処理を行うコントローラー
        /// </summary>
        [SerializeField, Header("Controller")]
        private PurchaseController _purchaseController;
        #endregion

        #region Private Variables
        /// <summary>
        /// Seconds left until the item's deadline. It is null when the item has none
        /// (remaining_seconds of -1), which turns off both countdown paths and the deadline check.
        /// </summary>
        private float? _remainTime;
        /// <summary>
        /// realtimeSinceStartup recorded at pause, read back on resume to measure the paused
        /// interval.
        /// </summary>
        private float _pausedTime;
        #endregion  

        #region Private Methods
        /// <summary>
        /// IEnumarator で描画に処理を行う
        /// </summary>
        /// <param name="data">ショップ限定商品のデータ</param>
        /// <returns>コルーチンを返す</returns>
        protected override IEnumerator DrawData(PaymentShopItemDto data)
        {
            // Only a non-null texture replaces the banner, so a failed load leaves whatever
            // texture was set before.
            TextureLoader.Default.LoadOrDownload("shop/" + data.image_file_name,
               (texture) =>
               {
                   if (texture != null)
                   {
                       _bannerImage.texture = texture;
                   }
               });

            // A value of -1 marks an item without a deadline. The countdown text is hidden and
            // _remainTime is cleared, so a value left from earlier data does not carry over.
            if (data.remaining_seconds == -1)
            {
                _remainTimeText.gameObject.SetActive(false);
                this._remainTime = null;
            }
            else
            {
                _remainTimeText.gameObject.SetActive(true);
                // The text is written once from the seconds at draw time; Update only lowers
                // _remainTime.
                _remainTimeText.text = StringUtil.ConvertRemainSeconds(data.remaining_seconds);

                this._remainTime = (float) data.remaining_seconds;
            }

            _priceText.text = string.Format(ExternalTextController.Instance.GetText("yen"), StringUtil.CreateCommaSeparatedNumber(data.price));

            // 購入ボタン
            _shopPurchaceButton.onClick.AddSingleListener(() =>
            {
                // The checks run in this order, and each shows an alert and ends the click: sold
                // out (only when limit_count is above 0), deadline passed, then the monthly
                // spending limit from the scene's shared ShopListDto.
                if (data.limit_count > 0 && data.buy_count >= data.limit_count)
                {
                    AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("shop_alert_purchase_limit_title"), ExternalTextController.Instance.GetText("shop_alert_purchase_limit_message"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    return;
                }

                // Skipped when _remainTime is null, so items without a deadline never fail here.
                if (this._remainTime != null && this._remainTime <= 0f)
                {
                    AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("shop_alert_purchase_time_limit_title"), ExternalTextController.Instance.GetText("shop_alert_purchase_time_limit_message"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    return;
                }

                // Reads the static ShopListController.Main, so this cell relies on that controller
                // having entered the scene and loaded its Dto.
                if (!ShopListController.Main.Dto.CanBuyThisMonth(data.price))
                {
                    AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("shop_alert_monthly_purchase_limit_exceeded_title"), ExternalTextController.Instance.GetText("shop_alert_monthly_purchase_limit_exceeded_message"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    return;
                }

                
                var productId = data.product_id;
                // Everything below depends on the callback's result; a false result shows no alert
                // from this code and leaves the screen as it is.
                this._purchaseController.PurchaseConsumerableItem(productId, data.m_price_id, data.m_payment_id, (result) =>
                {
                    if (result)
                    {
                        //************************************AdjustStart************************************/
                        var adjustTokenApi = new AdjustTokenApi(data.product_id);
                        // The tracking request is fired without waiting for it; the success alert
                        // below is shown right away, whether or not the request succeeds.
                        adjustTokenApi.Connect<AdjustTokenDto>((suc, dto) =>
                        {
                            if (!suc)
                            {
                                return;
                            }
    
                            //初回課金イベント
                            if (!PlayerPrefs.HasKey("first_purchase"))
                            {
                                // The first_purchase key in PlayerPrefs makes this event fire only
                                // once per local preference store; the key is set right after the
                                // event is tracked.
                                AdjustSettings.TrackEventFirstPurchase();
                                PlayerPrefs.SetInt("first_purchase", 1);
                            }
    
                            // Purchase tracking is sent only when the server returned a non-empty
                            // token, and the server price is passed as a string.
                            if (!string.IsNullOrEmpty(dto.purchase_token_info.adjust_token))
                            {
                                AdjustSettings.AdjustStandardPurchaseSend(dto.purchase_token_info.adjust_token, dto.purchase_token_info.price.ToString());
                                AdjustSettings.TrackEventPurchase();
                            }
                        });
                        //************************************AdjustEnd************************************/
                        AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("shop_alert_purchase_success_title"), string.Format(ExternalTextController.Instance.GetText("shop_alert_purchase_success_body"), data.name), () =>
                        {
                            // Confirming the success alert reloads the ShopList scene on the
                            // limited tab, so the list and counts are fetched again on entry.
                            SceneTransitionManager.GotoScene(SceneType.ShopList, new ShopListSceneParams(ShopDisplayType.shop_limited), null);
                        }, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    }
                });
            });

            if (data.limit_count == 0)
            {
                _countText.text = ExternalTextController.Instance.GetText("exchange_no_limit_count_label");
            }
            else
            {
                // Remaining purchases are limit_count minus buy_count, e.g. limit 5 with 2 bought
                // shows 3.
                _countText.text = string.Format(ExternalTextController.Instance.GetText("exchange_limit_count_label"), data.limit_count - data.buy_count);
            }

            // The price text and the button turn gray under the same sold-out rule the click check
            // uses.
            _priceText.color = data.limit_count > 0 && data.buy_count >= data.limit_count ? Color.gray : Color.white;
            _shopPurchaceButton.image.color = data.limit_count > 0 && data.buy_count >= data.limit_count ? Color.gray : Color.white;

            yield break;
        }

        private void Update()
        {
            if (!this._remainTime.HasValue)
            {
                return;
            }

            // Counts down by frame time. The value can drop below zero, which the click check
            // treats as expired.
            this._remainTime -= Time.deltaTime;
        }

        private void OnApplicationPause(bool isPause)
        {
            if (!this._remainTime.HasValue)
            {
                return;
            }

            if (isPause)
            {
                _pausedTime = Time.realtimeSinceStartup;
            }
            else
            {
                // On resume, the paused interval is subtracted in one step, measured as the
                // realtimeSinceStartup difference since the pause.
                this._remainTime -= Time.realtimeSinceStartup - this._pausedTime;
            }
        }
        #endregion
    }
}
