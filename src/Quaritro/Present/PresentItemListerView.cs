/*
 * Binds pending-present rows to PresentListDto data in a recycling scroll list, with no extra
 * setup per cell.
 */
using Quaritro;
using Quaritro.Present;
using RALDATOR.UI;

namespace Quaritro.Present
{
    public class PresentItemListerView : RecycleScrollItemLister<PresentItemCell, PresentListDto>
    {
        protected override void OnCreateCell(PresentItemCell cell)
        {
        }
    }
}
