/*
 * Request for the quest/info endpoint, sending one quest id.
 */
using RALDATOR;

namespace Quaritro.Quest.Main
{
    public class QuestInfoApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "quest/info"; }
        }

        public override string DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }

        public QuestInfoApi(int m_quest_id)
        {
            // Renaming the parameter renames the anonymous object's m_quest_id property.
            AddPostParameter(new { m_quest_id });
        }
    }
}
