/*
 * Sends card_number and is_protect as post parameters under the API name card/protect.
 */
namespace Quaritro.Card
{
	/// <summary>
	/// カードお気に入り設定処理
	/// </summary>
	public class CardProtectApi : AbstractApi
	{
		public CardProtectApi(int card_number, int is_protect)
		{
			this.AddPostParameter(new { card_number, is_protect });
		}

		public override string ApiName
		{
			get { return "card/protect"; }
		}
	}
}
