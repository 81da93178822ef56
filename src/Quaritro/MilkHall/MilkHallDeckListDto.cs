/*
 * Extends BaseDto with an info block and an array of decks.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallDeckListDto : BaseDto
    {
        public MilkHallInfoDto hakoniwa;
        public MilkHallDeckDto[] deck_list;
    }
}
