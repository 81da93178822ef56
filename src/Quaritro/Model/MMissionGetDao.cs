/*
 * Builds an IN-list query over m_mission with one placeholder per parameter and excludes rows
 * whose del_flag is 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	public class MMissionGetDao : MasterDBSqliteDao
	{
		protected override string Query {
			get {
				StringBuilder sb = new StringBuilder ("SELECT * FROM `m_mission` WHERE `m_mission_id` IN ( ?");
				for (int i = 1; i < Parameter.Count; i++) {
					sb.Append (", ?");
				}
				sb.Append (" ) AND `del_flag` != 1;");
				return sb.ToString ();
			}
		}

	}
}
