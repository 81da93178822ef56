namespace Quaritro.FriendList
{
    /// <summary>
    /// Requests the suggested-player list, answered by FriendOtherListDto.
    /// </summary>
    public class FriendOtherListApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "friend/other_list"; }
        }
    }
}
