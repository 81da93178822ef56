/*
 * Names the quest/finish endpoint for the shared API base class and inherits the dummy JSON name
 * unchanged.
 */
namespace Quaritro.Quest.Result {
    public class QuestFinishApi : AbstractApi {
        public override string ApiName {
            get {
                return "quest/finish";
            }
        }

        public override string DummyJsonFileName {
            get {
                return base.DummyJsonFileName;
            }
        }
    }
}
