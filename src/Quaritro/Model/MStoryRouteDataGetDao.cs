/*
 * Builds a query on m_story_route that filters by an id list when parameters exist and otherwise
 * returns every row not marked deleted.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
    public class MStoryRouteDataGetDao : MasterDBSqliteDao
    {
        protected override string Query {
            get {
                StringBuilder sb = new StringBuilder ("SELECT * FROM `m_story_route` WHERE ");
                // Two ids give "WHERE `m_story_route_id` IN ( ?, ? ) AND `del_flag` != 1;", and
                // zero ids give "WHERE `del_flag` != 1;".
                if (Parameter.Count > 0) {
                    sb.Append ("`m_story_route_id` IN ( ?");
                    for (int i = 1; i < Parameter.Count; i++) {
                        sb.Append (", ?");
                    }
                    sb.Append (" ) AND ");
                }
                sb.Append ("`del_flag` != 1;");
                return sb.ToString ();
            }
        }

    }
}
