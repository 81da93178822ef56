namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンドリストのカード詳細を取得するAPIクラス。
    /// </summary>
    public class FriendCardDetailApi : AbstractApi
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendCardDetailApi()
            : base()
        {
        }

        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName
        {
            // The request has no built-in parameters. The caller adds the card or user keys.
            get { return "friend/card_detail"; }
        }
    }
}
