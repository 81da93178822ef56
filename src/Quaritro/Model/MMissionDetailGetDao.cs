/*
 * Builds a SELECT on m_mission_detail that matches any of several mission ids and skips rows whose
 * del_flag is 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
    public class MMissionDetailGetDao : MasterDBSqliteDao
    {
        protected override string Query {
            get {
                StringBuilder sb = new StringBuilder ("SELECT * FROM `m_mission_detail` WHERE `m_mission_id` IN ( ?");
                // The loop starts at 1 because the opening text already holds one placeholder.
                // Three parameters give "( ?, ?, ? )", and with none the text still holds one "?".
                for (int i = 1; i < Parameter.Count; i++) {
                    sb.Append (", ?");
                }
                sb.Append (" ) AND `del_flag` != 1;");
                return sb.ToString ();
            }
        }

    }
}
