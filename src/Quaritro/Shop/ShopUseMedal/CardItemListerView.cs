/*
 * Lists medal-exchange card entries as CardCell rows; cells need no extra setup.
 */
using RALDATOR.UI;

namespace Quaritro.Shop.ShopUseMedal
{
	public class CardItemListerView : LayoutGroupItemLister<CardCell, ExchangeShopItemDto>
	{
		protected override void OnCreateCell(CardCell cell)
		{
		}
	}
}
