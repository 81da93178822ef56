namespace Quaritro.Card
{
	/// <summary>
	/// お気に入り設定
	/// </summary>
	public class CardProtectDto : BaseDto
	{
	}
}
