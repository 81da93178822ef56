/*
 * Menu screen response: menu_status flags decide whether friend and glory badges show.
 */
namespace Quaritro.Menu
{
    public class MenuListDto : BaseDto
    {
        public MenuStatus menu_status { get; set; }

        public class MenuStatus
        {
            public bool is_friend_notice { get; set; }
            public bool is_glory_notice { get; set; }
        }
    }
}
