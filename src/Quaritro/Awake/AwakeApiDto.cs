/*
 * Response of the card awaking request, holding the awaking result and a card summary.
 */
using Quaritro.Card;

namespace Quaritro.Awake
{
  public class AwakeApiDto : BaseDto
  {
    public AwakeResultDto awaking { get; set; }

    public CardSummaryDto card { get; set; }
  }
}
