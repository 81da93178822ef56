/*
 * Names the quest/retire endpoint for the shared API base class.
 */
namespace Quaritro.Quest.Result {
    public class QuestRetireApi : AbstractApi {
        public override string ApiName {
            get {
                return "quest/retire";
            }
        }
    }
}
