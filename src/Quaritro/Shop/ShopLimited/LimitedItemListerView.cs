/*
 * Scrolling list of limited-shop items built from LimitedItemCell. It also holds a
 * purchase-history button and an empty-state text, which the controller toggles through
 * DisplayForNoItem.
 */
using Quaritro.Shop.ShopChargeGemHistory;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopLimited
{
    /// <summary>
    /// 購入可能なアイテムのリスト
    /// </summary>
    public class LimitedItemListerView : RecycleScrollItemLister<LimitedItemCell, PaymentShopItemDto>
    {
        /// <summary>
        /// 購入可能なアイテムがあるかどうか、
        /// </summary>
        [SerializeField]
        private Text _noItemText;

        [SerializeField]
        private Button _pbPurchaseHistory;

        [SerializeField]
        private ShopChargeGemHistoryPopup _pfPopup;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // base.Awake runs first. Each click of the history button then calls
            // UpperViewManager.CreateAndShow with the _pfPopup prefab.
            _pbPurchaseHistory.onClick.AddListener(() => UpperViewManager.CreateAndShow(_pfPopup));
        }
        /// <summary>
        /// アイテムセルを生成したときの処理.
        /// </summary>
        /// <param name="cell">アイテムセル.</param>
        protected override void OnCreateCell(LimitedItemCell cell)
        {
        }

        /// <summary>
        /// 購入可能アイテムが無いことを処理する
        /// </summary>
        public void DisplayForNoItem(bool isNoItem)
        {
            // True shows the localized no-item message; false only hides the text and leaves its
            // content unchanged.
            if (!isNoItem)
            {
                this._noItemText.gameObject.SetActive(false);
            }
            else
            {
                this._noItemText.gameObject.SetActive(true);
                this._noItemText.text = ExternalTextController.Instance.GetText("shop_limited_no_item");
            }
        }
    }
}
