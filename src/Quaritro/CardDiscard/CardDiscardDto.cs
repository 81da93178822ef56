/*
 * Response for card/discard, carrying nothing beyond BaseDto.
 */
namespace Quaritro.CardDiscard
{
	public class CardDiscardDto : BaseDto
	{
		public CardDiscardDto()
		{
		}
	}
}
