using Quaritro.Model;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンド申請承認取得情報クラス
    /// </summary>
    public class FriendApproveDto : BaseDto
    {
    }
}
