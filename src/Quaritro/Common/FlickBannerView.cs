/*
 * Carousel lister of banner cells; newly created cells need no extra setup.
 */
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.Common
{
    public class FlickBannerView : CarouselItemLister<FlickBannerCell, FlickBannerDto>
    {
        protected override void OnCreateCell(FlickBannerCell cell)
        {
        }
    }
}
