/*
 * Wraps ShopExchangeItemCost with a description label and an outline colour for that label.
 * Initialize forwards the item id, then applies the text and colour.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangeItemCostWithDiscription : MonoBehaviour
    {
        [SerializeField] private ShopExchangeItemCost _itemCost;
        [SerializeField] private Text _discription;
        [SerializeField] private OutlineEx _outline;

        public void Initialize(int id, string discription, Color outlineColor)
        {
            _itemCost.Initialize(id);
            _discription.text = discription;
            _outline.color = outlineColor;
        }
    }
}
