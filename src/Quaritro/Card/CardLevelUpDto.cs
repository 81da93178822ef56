/*
 * Level-up result: which cost item was spent and how many, the before and after values, and the
 * updated card.
 */
namespace Quaritro.Card
{
	/// <summary>
	/// カードレベルアップ結果
	/// </summary>
	public class CardLevelUpDto : BaseDto
	{
		public class LevelUp {
			public int cost_item_id { get; set; }
			public int cost_item_count { get; set; }
			public int before { get; set; }
			public int after { get; set; }
		}
		public LevelUp levelup { get; set; }
		public CardSummaryDto card { get; set; }
	}
}
