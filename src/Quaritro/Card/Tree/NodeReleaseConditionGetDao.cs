/*
 * Builds the query for non-deleted node release condition rows matching any bound id, with one
 * placeholder per parameter.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Card.Tree
{
	public class NodeReleaseConditionGetDao: MasterDBSqliteDao
	{
		public NodeReleaseConditionGetDao()
		{
		}

		protected override string Query {
			get {
				var sb = new StringBuilder("SELECT * FROM `m_card_tree_pattern_node_release_condition` WHERE `m_card_tree_pattern_node_release_condition_id` IN ( ?");

				// Three parameters give IN ( ?, ?, ? ).
				for (var i = 1; i < Parameter.Count; i++) {
					sb.Append(", ?");
				}

				sb.Append(" ) AND `del_flag` != 1;");

				return sb.ToString();
			}
		}
	}
}
