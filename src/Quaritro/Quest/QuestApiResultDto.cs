/*
 * Response body whose only own member is a boolean result flag.
 */
using Quaritro.Card;

namespace Quaritro.Quest {
    public class QuestApiResultDto : BaseDto {
        public bool result { get; set; }
    }
}
