/*
 * Selects m_fes rows whose m_fes_id matches a bound parameter, skipping rows with del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_fesデータ取得用Dao
	/// </summary>
	public class MFesGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_fes` WHERE `m_fes_id` IN ( ?");
				// Placeholder count equals Parameter.Count whenever it is at least 1.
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
