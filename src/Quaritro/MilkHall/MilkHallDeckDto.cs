/*
 * A deck: group id and name, plus its member card entries.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallDeckDto
    {
        public int group_id;
        public string group_name;
        public MilkHallCardDto[] members;
    }
}
