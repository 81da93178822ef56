/*
 * Selects m_fes_point_bonus rows by their parent m_fes_id, one placeholder per bound parameter,
 * dropping rows with del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_fes_point_bonusデータ取得用Dao
	/// </summary>
	public class MFesPointBonusGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_fes_point_bonus` WHERE `m_fes_id` IN ( ?");
				// Zero or one parameter both leave a single ?.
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
