/*
 * Selects m_mission_condition rows whose m_mission_condition_id is among the bound parameters,
 * excluding rows with del_flag 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.Model
{
	/// <summary>
	/// m_mission_conditionデータ取得用Dao
	/// </summary>
	public class MMissionConditionGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				var query = new StringBuilder("SELECT * FROM `m_mission_condition` WHERE `m_mission_condition_id` IN ( ?");
				// With five parameters the loop runs four times, giving IN ( ?, ?, ?, ?, ? ).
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
