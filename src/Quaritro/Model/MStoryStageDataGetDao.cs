/*
 * Optional id-list query over m_story_stage that falls back to all rows not flagged deleted when
 * no parameters are given.
 */
using System.Text;

namespace Quaritro.Model
{
    public class MStoryStageDataGetDao : MasterDBSqliteDao
    {
        protected override string Query {
            get {
                var sb = new StringBuilder ("SELECT * FROM `m_story_stage` WHERE ");
                if (Parameter.Count > 0) {
                    // Each fragment here brings its own leading space, because " ) AND" ends
                    // without one before the del_flag clause.
                    sb.Append (" `m_story_stage_id` IN ( ?");
                    for (int i = 1; i < Parameter.Count; i++) {
                        sb.Append (", ?");
                    }
                    sb.Append (" ) AND");
                }
                sb.Append (" `del_flag` != 1;");
                return sb.ToString ();
            }
        }

    }
}
