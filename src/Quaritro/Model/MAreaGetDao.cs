/*
 * Two DAOs that build the same IN query on m_area, one keyed by area id and one by fes id. Both
 * skip rows whose del_flag is 1.
 */
using System.Text;

namespace Quaritro.Model {
    public class MAreaGetDao : MasterDBSqliteDao {
        protected override string Query {
            get {
                var sb = new StringBuilder("SELECT * FROM `m_area` WHERE `m_area_id` IN ( ?");

                // Two parameters give "IN ( ?, ? )". The first "?" is part of the opening text.
                for (int i = 1; i < Parameter.Count; i++) {
                    sb.Append(", ?");
                }

                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }

    public class MAreaGetDao_MFesId : MasterDBSqliteDao {
        protected override string Query {
            get {
                var sb = new StringBuilder("SELECT * FROM `m_area` WHERE `m_fes_id` IN ( ?");

                for (int i = 1; i < Parameter.Count; i++) {
                    sb.Append(", ?");
                }

                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }
}
