/*
 * Runs a recycling scroll of big card thumbnails where every item is selectable, and starts each
 * new cell's status display with the total status.
 */
using Quaritro.Card;
using RALDATOR.UI;

namespace Quaritro.MilkHall
{
    public class CardSelector : RecycleScrollItemSelector<BigThumbnailItemController, ThumbnailDrawData>
    {
        public override bool IsSelectable(ThumbnailDrawData data)
        {
            return true;
        }

        protected override void OnCreateCell(BigThumbnailItemController cell)
        {
            StartCoroutine(cell.ChangeDisplayStatus(CardStatusType.total));
        }
    }
}
