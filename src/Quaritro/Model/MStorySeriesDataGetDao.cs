/*
 * Builds a query on m_story_series with an optional id-list filter; rows whose del_flag is 1 are
 * always excluded.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
    public class MStorySeriesDataGetDao : MasterDBSqliteDao
    {
        protected override string Query {
            get {
                StringBuilder sb = new StringBuilder ("SELECT * FROM `m_story_series` WHERE ");
                // With no parameters the id clause is dropped, so every non-deleted series is
                // read. With one parameter the clause becomes "IN ( ? ) AND".
                if (Parameter.Count > 0) {
                    sb.Append ("`m_story_series_id` IN ( ?");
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
