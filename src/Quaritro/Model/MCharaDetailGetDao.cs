/*
 * Selects m_chara_detail rows keyed by m_chara_id, not their own id, matching any bound parameter
 * and skipping del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_chara_detailデータ取得用Dao
	/// </summary>
	public class MCharaDetailGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_chara_detail` WHERE `m_chara_id` IN ( ?");
				// Two parameters give IN ( ?, ? ).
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
