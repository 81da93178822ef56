/*
 * Request for card/detail that adds the card number as the post parameter card_number.
 */
using Quaritro.Model;

namespace Quaritro.Card
{
	public class CardDetailApi : AbstractApi
	{
		public CardDetailApi(int cardNumber)
		{
			PostParameter.Add("card_number", cardNumber);
		}

		public override string ApiName
		{
			get
			{
				return "card/detail";
			}
		}
	}
}
