using System.ComponentModel;

namespace Quaritro.FriendList
{
    /// <summary>
    /// 並び順の種別
    /// </summary>
    public enum OrderByType
    {
        /// <summary>最終ログイン</summary>
        [Description("最終ログイン")] LastLogin = 1,
        /// <summary>RANK</summary>
        [Description("RANK")] Rank = 2,
        /// <summary>友達期間</summary>
        [Description("友達期間")] FriendTerm = 3,
        /// <summary>申請日時</summary>
        [Description("申請日時")] RequestDate = 4,
    }
}
