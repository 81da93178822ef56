using Quaritro.Model;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンド申請取得情報クラス
    /// </summary>
    public class FriendApplyDto : BaseDto
    {
    }
}
