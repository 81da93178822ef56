/*
 * Orders cards for auto-fill: higher rarity first, then higher card_level, then cards in a
 * favorite deck before the others. Compare returns target minus base, so a positive result places
 * baseCard after targetCard. For example, a base rarity of 3 against a target rarity of 5 gives 2.
 */
namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckEditRecommendedSort : AbstractCardSort
    {
        public override CardSortType SortType
        {
            get { return CardSortType.Recommended; }
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            if (targetCard.rarity != baseCard.rarity)
            {
                return targetCard.rarity - baseCard.rarity;
            }
            if (targetCard.card_level != baseCard.card_level)
            {
                return targetCard.card_level - baseCard.card_level;
            }
            int num = (targetCard.deck_list != null && targetCard.deck_list.Exists((CardDeckDto deck) => deck.deck_category == DeckCategory.favorite.ToString())) ? 1 : 0;
            int num2 = (baseCard.deck_list != null && baseCard.deck_list.Exists((CardDeckDto deck) => deck.deck_category == DeckCategory.favorite.ToString())) ? 1 : 0;
            return num - num2;
        }
    }
}
