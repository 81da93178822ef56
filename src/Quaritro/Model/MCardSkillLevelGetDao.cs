/*
 * Selects m_card_skill_level rows whose m_card_skill_id is among the bound parameters, leaving out
 * rows with del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_card_skill_levelデータ取得用Dao
	/// </summary>
	public class MCardSkillLevelGetDao : MasterDBSqliteDao
	{
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_card_skill_level` WHERE `m_card_skill_id` IN ( ?");
				// Three parameters give IN ( ?, ?, ? ).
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
