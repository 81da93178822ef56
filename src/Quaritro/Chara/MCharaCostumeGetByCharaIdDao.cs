/*
 * Query for costumes linked to any given character id, returning the chara id, costume id, model
 * file name and description for each link.
 */
using Quaritro.Model;
using System.Linq;
using System.Text;

namespace Quaritro.Chara
{
	public class MCharaCostumeGetByCharaIdDao:MasterDBSqliteDao
	{
		public MCharaCostumeGetByCharaIdDao()
		{
		}

		protected override string Query {
			get {
				var sb = new StringBuilder(@"
SELECT
  `mcc`.`m_chara_id`,
  `mc`.`m_costume_id`,
  `mc`.`model_file_name`,
  `mc`.`description`
FROM `m_chara_costume` AS `mcc`
  INNER JOIN `m_costume` AS `mc`
    ON `mcc`.`m_costume_id` = `mc`.`m_costume_id` AND `mcc`.`del_flag` != 1 AND `mc`.`del_flag` != 1
WHERE `mcc`.`m_chara_id` IN ( ?");

				for(var i=1;i<Parameter.Count;i++){
					sb.Append (", ?");
				}

				// Deleted rows are already dropped in the join condition.
				sb.Append(" );");

				return sb.ToString ();
			}
		}
	}
}
