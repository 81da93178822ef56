
/*
 * An empty BaseDto subclass that declares no members of its own.
 */
namespace Quaritro.Card
{
	public class CardChangeDressDto : BaseDto
	{
	}
}
