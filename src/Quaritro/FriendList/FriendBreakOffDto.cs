using Quaritro.Model;

namespace Quaritro.FriendList
{
    /// <summary>
    /// フレンド解消取得情報クラス
    /// </summary>
    public class FriendBreakOffDto : BaseDto
    {
    }
}
