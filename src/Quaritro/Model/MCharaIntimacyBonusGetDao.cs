/*
 * Selects every m_chara_intimacy_bonus row for the m_chara_id values bound as parameters,
 * excluding rows whose del_flag is 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_chara_intimacy_bonusデータ取得用Dao
	/// </summary>
	public class MCharaIntimacyBonusGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_chara_intimacy_bonus` WHERE `m_chara_id` IN ( ?");
				// Adds one ", ?" per parameter beyond the first, so four give four placeholders.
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
