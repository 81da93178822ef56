/*
 * Ranks cards by the sum of power, technique and speed, highest first.
 */
namespace Quaritro.Card
{
	public class TotalSort : AbstractCardSort
	{
		public TotalSort()
		{
		}

		public override int Compare(CardSummaryDto baseCard, CardSummaryDto targetCard)
		{
			int num = baseCard.power + baseCard.technique + baseCard.speed;
			int num2 = targetCard.power + targetCard.technique + targetCard.speed;
			// Target minus base sorts descending: base 300, target 250 gives -50, so base comes
			// first.
			return num2 - num;
		}

		public override CardSortType SortType
		{
			get
			{
				return CardSortType.Total;
			}
		}
	}
}
