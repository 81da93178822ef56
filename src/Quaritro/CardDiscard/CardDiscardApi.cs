/*
 * Posts card numbers to card/discard as one bracketed text list: numbers 12 and 5 become "[12,5]",
 * and an empty list gives "[]".
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.CardDiscard
{
	public class CardDiscardApi : AbstractApi
	{
		public CardDiscardApi(List<int> cardNumbers)
		{
			this.AddPostParameter<hl<string>>(new hl<string>("[" + string.Join(",", (from n in cardNumbers
			select n.ToString()).ToArray<string>()) + "]"));
		}

		public override string ApiName
		{
			get
			{
				return "card/discard";
			}
		}
	}
}
