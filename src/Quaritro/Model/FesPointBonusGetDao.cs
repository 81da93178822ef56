/*
 * Reads fes point bonus rows by fes id. The constructor picks the normal table or the revival
 * table, and Query adds one placeholder per parameter.
 */
using System.Text;

namespace Quaritro.Model {
    public class FesPointBonusGetDao : MasterDBSqliteDao {

        private const string QUERY_FORMAT = "SELECT * FROM `{0}` WHERE `{1}` IN ( ?";
        private string _query = string.Empty;

        public FesPointBonusGetDao(bool isRevival) {
            if (isRevival) {
                _query = string.Format(QUERY_FORMAT, "m_revival_fes_point_bonus", "m_revival_fes_id");
            } else {
                _query = string.Format(QUERY_FORMAT, "m_fes_point_bonus", "m_fes_id");
            }
        }

        protected override string Query {
            get {
                var sb = new StringBuilder(_query);

                // The first placeholder is already in the format, so this adds the rest. Three
                // parameters give "IN ( ?, ?, ? )". Zero parameters still leave one "?".
                for (int i = 1; i < Parameter.Count; i++) {
                    sb.Append(", ?");
                }

                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }
}
