namespace Quaritro.FriendList
{
    /// <summary>
    /// Reply to a refuse request, carrying no fields of its own.
    /// </summary>
    public class FriendRefuseDto : BaseDto
    {
    }
}
