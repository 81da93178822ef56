namespace Quaritro.FriendList
{
    /// <summary>
    /// Declines a received friend request; the target is posted by the caller.
    /// </summary>
    public class FriendRefuseApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "friend/refuse"; }
        }
    }
}
