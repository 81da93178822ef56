/*
 * Carousel of deck cells over QuestDeckDto items that adds no setup when a cell is created.
 */
namespace Quaritro.Quest.DeckSelect
{
    using Quaritro.Card.DeckEdit.QuestDeckEdit;
    using RALDATOR.UI;

    public class QuestDeckListViewController : CarouselItemLister<QuestDeckCellController, QuestDeckDto>
    {
        protected override void OnCreateCell(QuestDeckCellController cell)
        {

        }
    }
}
