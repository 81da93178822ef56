/*
 * Lists medal-exchange item entries as ItemCell rows; cells need no extra setup.
 */
using RALDATOR.UI;

namespace Quaritro.Shop.ShopUseMedal
{
	public class ItemListerView : LayoutGroupItemLister<ItemCell, ExchangeShopItemDto>
	{
		protected override void OnCreateCell(ItemCell cell)
		{
		}
	}
}
