/*
 * Selects undeleted m_card rows for several chara ids, with one placeholder per parameter. Three
 * parameters give IN ( ?, ?, ? ), and zero still emit one.
 */
using System.Linq;
using System.Text;
using UnityEngine;

namespace Quaritro.Card
{
	public class CardDataGetByCharaIdDao : MasterDBSqliteDao
	{
		protected override string Query
		{
			get
			{
				var stringBuilder = new StringBuilder("SELECT * FROM `m_card` WHERE `m_chara_id` IN ( ?");

				for (int i = 1; i < Parameter.Count; i++)
				{
					stringBuilder.Append(", ?");
				}
				stringBuilder.Append(" ) AND `del_flag` != 1;");
				return stringBuilder.ToString();
			}
		}
	}
}
