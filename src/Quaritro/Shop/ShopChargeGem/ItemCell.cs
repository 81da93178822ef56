/*
 * Draws one paid gem product in a list cell and runs its purchase. DrawData fills in the price,
 * the gem count from the first detail entry and the description, shows the bonus balloon only when
 * a description exists, and binds the buy button. Buying first checks the monthly limit on
 * ShopListController.Main.Dto. Within the limit, PurchaseController buys the product; on success,
 * an AdjustTokenApi request feeds the tracking events while a success alert returns to the gem
 * charge tab of the shop list scene. Over the limit, an alert explains the limit instead.
 */
using Quaritro.Adjust;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopChargeGem
{
    /// <summary>
    /// 「リストセルの派生クラス」
    /// ViewからPrefabを取りだし機能をアタッチ
    /// </summary>
    public class ItemCell : ItemListerCell<PaymentShopItemDto>
    {
        #region SerializeFields

        /// <summary>価格テキスト</summary>            
        [SerializeField]
        UnityEngine.UI.Text _priceText               = null;

        /// <summary>購入個数テキスト</summary>
        [SerializeField]
        UnityEngine.UI.Text _giveCountText           = null;

        /// <summary>アイテム説明テキスト</summary>
        [SerializeField]
        UnityEngine.UI.Text _descText                = null;

        /// <summary>ボーナス吹き出しオブジェ</summary>
        [SerializeField]
        UnityEngine.GameObject _bonusCountBalloon    = null;

        /// <summary>購入ボタン</summary>
        [SerializeField]
        UnityEngine.UI.Button _buyButton             = null;

        /// <summary>課金用コントローラ</summary>
        [SerializeField]
        PurchaseController _purchaseController = null;

        #endregion

        protected override IEnumerator DrawData(PaymentShopItemDto data)
        {
            //値段テキスト
            _priceText.text = string.Format("￥{0:n0}", data.price);

            //ジェム付与数
            _giveCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_item_count_text"), data.detail[0].give_count);

            //説明文
            _descText.text = data.description;

            //吹き出し枠を表示するか
            _bonusCountBalloon.SetActive(!string.IsNullOrEmpty(data.description));

            //購入ボタン
            _buyButton.onClick.AddSingleListener(() =>
            {
                // The item's price is passed to the check, and the store purchase starts only when
                // the check returns true.
                if (ShopListController.Main.Dto.CanBuyThisMonth(data.price))
                {
                    // The purchase gets the product ID, price ID and payment ID. When result is
                    // false, the cell does nothing more.
                    _purchaseController.PurchaseConsumerableItem(data.product_id, data.m_price_id, data.m_payment_id, (result) =>
                    {
                        if (result)
                        {
                            //推移解析用のトークンを購入のコンプリート後に取得し送る
                            var token_api = new AdjustTokenApi(data.product_id);
                            // The token request and the success alert start together. The alert
                            // does not wait for this request, and a failed request only skips the
                            // tracking.
                            token_api.Connect<AdjustTokenDto>((dto_suc, dto) =>
                            {
                                if (!dto_suc)
                                {
                                    return;
                                }

                                // 初回購入で発生する初回購入限定イベント用
                                if (!UnityEngine.PlayerPrefs.HasKey("first_purchase"))
                                {
                                    // The first_purchase key in PlayerPrefs makes this event fire
                                    // once for the preferences stored on the device. Because the
                                    // check sits inside the token callback, a purchase whose token
                                    // request fails leaves the event for the next successful one.
                                    AdjustSettings.TrackEventFirstPurchase();
                                    UnityEngine.PlayerPrefs.SetInt("first_purchase", 1);
                                }

                                // 推移解析用の購入イベント
                                if (!string.IsNullOrEmpty(dto.purchase_token_info.adjust_token))
                                {
                                    // This runs only when the response has a non-empty
                                    // adjust_token, and the price is sent as its ToString text.
                                    AdjustSettings.AdjustStandardPurchaseSend(dto.purchase_token_info.adjust_token, dto.purchase_token_info.price.ToString());
                                    AdjustSettings.TrackEventPurchase();
                                }
                            });

                            //購入完了ダイアログを表示
                            AlertManager.ShowConfirmAlert(
                                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_success_title"),
                                string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_success_body"), data.name),
                                () =>
                                {
                                    //シーンをジェム購入画面に戻す
                                    SceneTransitionManager.GotoScene(
                                        SceneType.ShopList,
                                        new ShopListSceneParams(
                                            ShopDisplayType.charge_gem, null)); // 明示的にnullを入れています。
                                },
                                UpperViewLayer.Alert,
                                AlertManager.SizeType.Small);
                        }
                    });
                }
                else
                {
                    //「月間の購入金額を超えてるのでアプリから購入できない」旨のダイアログ
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_monthly_purchase_limit_exceeded_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_monthly_purchase_limit_exceeded_message"),
                        null,
                        UpperViewLayer.Alert,
                        AlertManager.SizeType.Small);
                }
            });

            // All the drawing above runs at once, so the coroutine ends on its first step.
            yield break;
        }
    }
}
