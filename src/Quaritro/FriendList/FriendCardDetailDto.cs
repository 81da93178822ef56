/*
 * Carries the card summary returned by the friend card detail request.
 */
using Quaritro.Card;

namespace Quaritro.FriendList
{
    public class FriendCardDetailDto : BaseDto
    {
        /// <summary>
        /// カード詳細情報クラス
        /// </summary>
        public CardSummaryDto card_detail { get; set; }
    }
}
