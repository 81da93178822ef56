/*
 * Builds the query for non-deleted tree bonus rows whose id matches any bound parameter.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Card.Tree
{
	public class NodePatternDataGetDao: MasterDBSqliteDao
	{
		public NodePatternDataGetDao()
		{
		}

		protected override string Query {
			get {
				var sb = new StringBuilder("SELECT * FROM `m_card_tree_bonus` WHERE `tree_bonus_id` IN ( ?");

				// Starts at 1 because the prefix already holds one placeholder.
				for (var i = 1; i < Parameter.Count; i++) {
					sb.Append(", ?");
				}

				sb.Append(" ) AND `del_flag` != 1;");

				return sb.ToString();
			}
		}
	}
}
