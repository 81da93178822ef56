using Quaritro.Card;

namespace Quaritro.Model
{
    /// <summary>
    /// サムネに使用するカードの情報を表すデータクラス
    /// </summary>
    public class ThumbCardData : CardSummaryDto
    {
        /// <summary>
        /// UDLAPのユーザーID
        /// </summary>
        public int DlapUidOwner { get; set; }
    }
}
