/*
 * Carousel of banner cells fed with banner data and no extra per-cell setup.
 */
using RALDATOR.UI;
namespace Quaritro.Home
{
    public class FlickBannerView : CarouselItemLister<FlickBannerCell, FlickBannerDto>
    {
        protected override void OnCreateCell(FlickBannerCell cell)
        {
        }
    }
}
