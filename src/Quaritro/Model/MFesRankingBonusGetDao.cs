/*
 * Selects m_fes_ranking_bonus rows for the bound m_fes_id values; rows with del_flag 1 are left
 * out.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_fes_ranking_bonusデータ取得用Dao
	/// </summary>
	public class MFesRankingBonusGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_fes_ranking_bonus` WHERE `m_fes_id` IN ( ?");
				// Each parameter after the first adds ", ?", matching placeholders to one or more
				// bound values.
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
