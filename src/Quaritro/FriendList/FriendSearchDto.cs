using Quaritro.Model;

namespace Quaritro.FriendList
{
    /// <summary>
    /// Search reply holding the matching player, if any.
    /// </summary>
    public class FriendSearchDto : BaseDto
    {
        public ListUserData list_user_data { get; set; }
    }
}
