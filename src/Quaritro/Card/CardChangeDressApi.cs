/*
 * Request for the card/change_dress endpoint, posting the card number and an int limit-break
 * display flag as one anonymous object.
 */
using Quaritro.Model;
using RALDATOR.ResourceLoader;

namespace Quaritro.Card
{
	public class CardChangeDressApi : AbstractApi
	{
		public CardChangeDressApi(int card_number, int is_display_limit_break)
		{
			AddPostParameter(new
			{
				card_number,
				is_display_limit_break,
			});
		}

		public override string ApiName
		{
			get
			{
				return "card/change_dress";
			}
		}
	}
}
