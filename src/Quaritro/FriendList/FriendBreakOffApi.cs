namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンドの解消を行うAPIクラス。
    /// </summary>
    public class FriendBreakOffApi : AbstractApi
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendBreakOffApi()
            : base()
        {
        }

        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName
        {
            // The request has no built-in parameters. The caller supplies the target.
            get { return "friend/break_off"; }
        }
    }
}
