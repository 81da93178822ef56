/*
 * A lister of exchange product cells that gives each new cell the lister's onExchangeItem
 * callback.
 */
using Quaritro.Card;
using System;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopExchangeItem
{
	public class ShopExchangeItemLister : LayoutGroupItemLister<ShopExchangeItemCell, ExchangeShopItemDto> 
	{
		public Action onExchangeItem { private get; set; }

        protected override void OnCreateCell(ShopExchangeItemCell cell)
        {
            // The value is copied at creation, so onExchangeItem must be assigned before the
            // lister creates cells.
            cell.onExchangeItem = onExchangeItem;
        }
    }
}
