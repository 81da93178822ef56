/*
 * Binds history rows to PresentListDto data in a recycling scroll list, with no extra setup per
 * cell.
 */
using Quaritro;
using Quaritro.Present;
using RALDATOR.UI;

namespace Quaritro.Present
{
    public class PresentHistoryListerView : RecycleScrollItemLister<PresentHistoryCell, PresentListDto>
    {
        protected override void OnCreateCell(PresentHistoryCell cell)
        {
        }
    }
}
