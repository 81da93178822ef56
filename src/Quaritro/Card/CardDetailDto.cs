/*
 * Response payload carrying one card's summary and whether it can evolve.
 */
namespace Quaritro.Card
{
    public class CardDetailDto : BaseDto
    {
        public CardSummaryDto card_detail { get; set; }
        public bool is_enable_evolve { get; set; }
    }
}
