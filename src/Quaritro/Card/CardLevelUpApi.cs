/*
 * Sends the card number, number of levels to add and cost count as post parameters under the API
 * name card/levelup.
 */
namespace Quaritro.Card
{
	/// <summary>
	/// カードレベルアップ処理
	/// </summary>
	public class CardLevelUpApi : AbstractApi
	{
		public CardLevelUpApi(int cardNumber, int addLevel, int costCount)
		{
			this.AddPostParameter(new
			{
				card_number = cardNumber,
				add_level = addLevel,
				cost_count = costCount
			});
		}
		
		public override string ApiName
		{
			get { return "card/levelup"; }
		}
	}
}
