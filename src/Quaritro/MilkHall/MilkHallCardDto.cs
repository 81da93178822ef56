/*
 * Holds a single card number, as listed in a deck's members.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallCardDto
    {
        public int card_number;
    }
}
