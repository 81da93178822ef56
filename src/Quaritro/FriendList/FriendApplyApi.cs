namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンド申請を行うAPIクラス。
    /// </summary>
    public class FriendApplyApi : AbstractApi
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendApplyApi()
            : base()
        {
        }

        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName
        {
            // The request carries no parameters of its own. Callers add them before connecting.
            get { return "friend/apply"; }
        }
    }
}
