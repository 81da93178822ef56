/*
 * Selects a card's skill name and level description for two positional parameters, a card id and a
 * skill level, excluding rows whose del_flag is 1.
 */
using System.Text;

namespace Quaritro.Card
{
	public class CardSkillDataGetDao : MasterDBSqliteDao
	{
		protected override string Query
		{
			get
			{
				var sql = new StringBuilder(@"SELECT `cs`.`name`,`csl`.`description`
						FROM `m_card` AS `mc`
						INNER JOIN `m_card_skill` AS `cs`
							USING(`m_card_skill_id`)
						LEFT OUTER JOIN `m_card_skill_level` AS `csl`
							USING(`m_card_skill_id`)
						WHERE `mc`.`m_card_id` = ? AND `csl`.`skill_level` = ? AND `csl`.`del_flag` != 1");
				return sql.ToString();
			}
		}
	}
}
