/*
 * Request for the quest/play endpoint; it adds no post parameters and keeps the base dummy JSON
 * file name.
 */
using RALDATOR;

namespace Quaritro.Quest.Main
{
    public class QuestPlayApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "quest/play"; }
        }

        public override string DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }

        public QuestPlayApi()
        {
        }
    }
}
