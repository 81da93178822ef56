/*
 * Holds a card list; card_count gives its size, or zero when the list is null.
 */
using System.Collections.Generic;

namespace Quaritro.Card
{
	/// <summary>
	/// カードリスト情報
	/// </summary>
	public class CardListDto : BaseDto
	{
		public List<CardSummaryDto> card_list { get; set; }

		public int card_count
		{
			get { return card_list != null ? card_list.Count : 0; }
		}
	}
}
