/*
 * Lists VoiceCell rows for exchange shop items through the generic layout lister, and adds no
 * setup when a cell is created.
 */
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.Shop.ShopUseMedal
{
	public class VoiceListerView : LayoutGroupItemLister<VoiceCell, ExchangeShopItemDto>
	{
		protected override void OnCreateCell(VoiceCell cell)
		{

		}
	}
}
