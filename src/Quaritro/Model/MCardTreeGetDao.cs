/*
 * Selects m_card_tree rows by m_card_tree_id, one placeholder per bound parameter, leaving out
 * rows with del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_card_treeデータ取得用Dao
	/// </summary>
	public class MCardTreeGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_card_tree` WHERE `m_card_tree_id` IN ( ?");
				// Starts at 1 because the first ? is already in the text.
				for (int i = 1; i < Parameter.Count; i++)
				{
					query.Append(", ?");
				}
				query.Append(" ) AND `del_flag` != 1;");
				return query.ToString();
			}
		}
	}
}
