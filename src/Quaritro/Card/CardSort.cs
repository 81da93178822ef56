/*
 * Five comparers order CardSummaryDto values by one field each, which they read by subtracting
 * that field of the target from the field of the base. GetDateSort and LevelSort subtract target
 * from base, so they sort ascending. PowerSort, SpeedSort and TechSort subtract base from target,
 * so they sort descending. SortType reports which CardSortType each comparer serves.
 */
using RALDATOR.ResourceLoader;
using Quaritro.Card;
using Quaritro.Common;

namespace Quaritro.Card
{
    public class GetDateSort : AbstractCardSort
    {
        public GetDateSort()
        {
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            // Ascending by card_number: numbers 5 and 8 give -3, so card 5 is placed before card
            // 8.
            return baseCard.card_number - targetCard.card_number;
        }

        public override CardSortType SortType
        {
            get { return CardSortType.GetDate; }
        }
    }

    public class LevelSort : AbstractCardSort
    {
        public LevelSort()
        {
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            // Ascending by level: level 10 against level 4 gives 6, so the level 4 card comes
            // first.
            return baseCard.card_level - targetCard.card_level;
        }

        public override CardSortType SortType
        {
            get { return CardSortType.Level; }
        }
    }

    public class PowerSort : AbstractCardSort
    {
        public PowerSort()
        {
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            // The operands are reversed for descending order: power 120 against 90 gives -30, so
            // the stronger card comes first.
            return targetCard.power - baseCard.power;
        }

        public override CardSortType SortType
        {
            get { return CardSortType.Power; }
        }
    }

    public class SpeedSort : AbstractCardSort
    {
        public SpeedSort()
        {
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            // Descending by the computed speed, which is built from master data and level in
            // CardSummaryDto.
            return targetCard.speed - baseCard.speed;
        }

        public override CardSortType SortType
        {
            get { return CardSortType.Speed; }
        }
    }

    public class TechSort : AbstractCardSort
    {
        public TechSort()
        {
        }

        public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
        {
            // Descending by the computed technique, in the same way as PowerSort.
            return targetCard.technique - baseCard.technique;
        }

        public override CardSortType SortType
        {
            get { return CardSortType.Tech; }
        }
    }
}
