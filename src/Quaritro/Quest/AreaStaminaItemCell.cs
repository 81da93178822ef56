/*
 * Shows one stamina cost item. It displays the item's image and a held-count text formatted from
 * external text. It adds an optional shop button that runs the item's URL scheme and an optional
 * balloon message.
 */
namespace Quaritro.Quest
{
    using System;
    using Quaritro.Shop;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR;
    using RALDATOR.ResourceLoader;

    public class AreaStaminaItemCell : MonoBehaviour
    {
        [SerializeField]
        private Text _countText;

        [SerializeField]
        private RawImage _itemImage;

        [SerializeField]
        private Button _shopButton;

        [SerializeField]
        private GameObject _balloon;

        [SerializeField]
        private Text _balloonText;

        private AreaCostData _costItem;

        public void Initialize(AreaCostData costItem, Action urlSchemeCallback)
        {
            this._costItem = costItem;

            // アイテム画像取得
            var exchangeShopCostManager = new ExchangeShopCostManager();
            // The image uses the item id that ExchangeShopCostManager maps the cost item to, which
            // is the same id used for the count text key.
            var costItemId = exchangeShopCostManager.GetDisplayItemIdFromCostItem(this._costItem);

            TextureLoader.Item.LoadOrDownload(costItemId, this._itemImage);

            // アイテム数のテキストフィールドを取得
            this.DrawItemCount();

            // The shop button appears only for items that carry a URL scheme; urlSchemeCallback
            // runs after the scheme action reports back, whatever link type it passes.
            bool fShop = !string.IsNullOrEmpty(costItem.url_scheme);
            this._shopButton.gameObject.SetActive(fShop);

            if (fShop)
            {
                this._shopButton.onClick.AddSingleListener(() =>
                {
                    UrlSchemeController.ActionUrlScheme(costItem.url_scheme, (linkType) =>
                    {
                        if (urlSchemeCallback != null)
                        {
                            urlSchemeCallback();
                        }
                    });
                });
            }

            bool fBalloon = !string.IsNullOrEmpty(costItem.balloon_text);
            // The balloon object is optional in the prefab; when it isn't assigned, the balloon
            // text is ignored.
            if (this._balloon != null)
            {
                this._balloon.SetActive(fBalloon);
                if (fBalloon)
                {
                    this._balloonText.text = costItem.balloon_text;
                }
            }
        }

        private void DrawItemCount()
        {
            var exchangeShopCostManager = new ExchangeShopCostManager();
            var costItemId = exchangeShopCostManager.GetDisplayItemIdFromCostItem(this._costItem);

            // A per-item format key is tried first, and an empty result falls back to the default
            // format.
            var costFormat = ExternalTextController.Instance.GetText("quest_stamina_item_format_" + costItemId);

            if (string.IsNullOrEmpty(costFormat))
            {
                costFormat = ExternalTextController.Instance.GetText("quest_stamina_item_format_default");
            }

            exchangeShopCostManager.DrawCostItemAndKeepLatest(this._costItem, this._countText, costFormat);
        }
    }
}
