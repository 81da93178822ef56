namespace Quaritro.FriendList
{
    /// <summary>
    /// Reply to a withdraw request, carrying no fields of its own.
    /// </summary>
    public class FriendWithdrawDto : BaseDto
    {
    }
}
