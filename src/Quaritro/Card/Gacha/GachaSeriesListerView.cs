/*
 * Carousel of GachaCellController cells over series entries, with no extra per-cell setup.
 */
using UnityEngine;
using RALDATOR.UI;
using UniRx;

namespace Quaritro.Card.Gacha
{
	public class GachaSeriesListerView :
	    CarouselItemLister<GachaCellController, GachaSeriesDto>
	{
		protected override void OnCreateCell (GachaCellController cell)
		{
		}
	}
}
