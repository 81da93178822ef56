namespace Quaritro.FriendList
{
    /// <summary>
    /// 申請を行ったユーザーの申請を承認し、フレンド申請を行うAPIクラス。
    /// </summary>
    public class FriendApproveApi : AbstractApi
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendApproveApi()
            : base()
        {
        }

        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName
        {
            // The request has no built-in parameters. The caller supplies the applicant.
            get { return "friend/approve"; }
        }
    }
}
