/*
 * Shows one cost currency in the exchange UI as the player's owned amount, comma-separated, with
 * its item icon. It can be set up from a plain item id or from a CostItem. For a CostItem, the
 * count and icon id come from ExchangeShopCostManager rather than the raw id.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangeItemCost : MonoBehaviour
    {
        [SerializeField] private Text _countText;

        [SerializeField] private RawImage _itemImage;

        /// <summary>
        /// The purchase label is optional, so InitializeFromCostItem null-checks it before use.
        /// </summary>
        [Header("任意")]
        [SerializeField] private GameObject _purchaseLabel;

        /// <summary>
        /// アイテムのIDで初期化する
        /// </summary>
        public void Initialize(int id)
        {
            // This is the count the player holds, not a price, formatted by
            // StringUtil.CreateCommaSeparatedNumber.
            _countText.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(id).ToString());
            // The icon stays hidden until its texture loads, and stays hidden if loading returns
            // null.
            _itemImage.gameObject.SetActive(false);
            TextureLoader.Item.LoadOrDownload(id,
                texture =>
                {
                    // This also covers the image being destroyed before the async load returns.
                    if (null == texture || null == _itemImage)
                    {
                        return;
                    }
                    _itemImage.texture = texture;
                    _itemImage.gameObject.SetActive(true);
                });
        }

        /// <summary>
        /// CostItemで初期化する
        /// </summary>
        public void InitializeFromCostItem(CostItem costItem)
        {
            if (_purchaseLabel != null)
            {
                // The label shows only for the pay cost type.
                _purchaseLabel.SetActive(costItem.cost_type == CostType.pay);
            }
            ExchangeShopCostManager exchangeShopCostManager = new ExchangeShopCostManager();
            // The owned count and icon id both come from the manager, since a CostItem can map to
            // an item id other than its own fields.
            _countText.text = StringUtil.CreateCommaSeparatedNumber(exchangeShopCostManager.GetHaveCountFromCostItem(costItem).ToString());
            _itemImage.gameObject.SetActive(false);
            var id = exchangeShopCostManager.GetDisplayItemIdFromCostItem(costItem);
            TextureLoader.Item.LoadOrDownload(id,
                texture =>
                {
                    if (null == texture || null == _itemImage)
                    {
                        return;
                    }
                    _itemImage.texture = texture;
                    _itemImage.gameObject.SetActive(true);
                });
        }
    }
}
