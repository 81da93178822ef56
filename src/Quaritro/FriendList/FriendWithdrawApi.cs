namespace Quaritro.FriendList
{
    /// <summary>
    /// Cancels a friend request the local player sent earlier.
    /// </summary>
    public class FriendWithdrawApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "friend/withdraw"; }
        }
    }
}
