namespace Quaritro.FriendList
{
    /// <summary>
    /// Looks up a single player by the friend code they share.
    /// </summary>
    public class FriendSearchApi : AbstractApi
    {
        public FriendSearchApi(string friend_code)
        {
            // Posted under the field name friend_code, taken from the parameter name.
            AddPostParameter(new { friend_code });
        }

        public override string ApiName
        {
            get { return "friend/search"; }
        }
    }
}
