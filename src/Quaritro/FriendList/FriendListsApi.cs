/*
 * Requests the friend list and needs no post parameters. Its dummy JSON file name is left to the
 * base class.
 */
using System;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンドリストを取得するAPIクラス。
    /// </summary>
    public class FriendListsApi : AbstractApi
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendListsApi()
            : base()
        {
        }

        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName
        {
            get { return "friend/lists"; }
        }

        /// <summary>
        /// ダミーjsonファイル名取得
        /// </summary>
        public override String DummyJsonFileName
        {
            // Defers entirely to the base implementation.
            get { return base.DummyJsonFileName; }
        }
    }
}
