
namespace Quaritro.Fes
{
    /// <summary>
    /// 復刻フェス用 フェス参加 プレイ情報
    /// </summary>
    public class RevivalEventPlayDto : BaseDto
    {
    }
}
