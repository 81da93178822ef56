/*
 * Builds the SQL that lists displayable voices for one or more characters. Voices and their
 * character links must both be undeleted, and display_flag must be 1. The condition join is outer,
 * so voices without a condition still appear, typed 'Default' with a null value.
 */
using System.Text;

namespace Quaritro.Album.Voice
{
  public class MVoiceDataGetDao : MasterDBSqliteDao
  {
    protected override string Query
    {
      get
      {
        StringBuilder stringBuilder = new StringBuilder("SELECT\n                      `cv`.`m_chara_id`,\n                      `mv`.`m_voice_id`,\n                      `mv`.`title`,\n                      `mv`.`comment`,\n                      `mv`.`voice_file_name`,\n                      `mv`.`motion_file_name`,\n                      IFNULL(`cvc`.`condition_type`, 'Default') AS `condition_type`,\n                      `cvc`.`condition_value`\n                    FROM `m_chara_voice` AS `cv`\n                      INNER JOIN `m_voice` AS `mv`\n                        ON `cv`.`m_voice_id` = `mv`.`m_voice_id` AND `mv`.`del_flag` != 1 AND `cv`.`del_flag` != 1\n                      LEFT OUTER JOIN `m_chara_voice_condition` AS `cvc`\n                        ON `cv`.`m_chara_voice_id` = `cvc`.`m_chara_voice_id` AND `cvc`.`del_flag` != 1\n                    WHERE `cv`.`m_chara_id` IN ( ?");
        // The base string already holds one placeholder, so each extra parameter adds ", ?". For
        // example, three parameters give "( ?, ?, ? )".
        for (int index = 1; index < this.Parameter.Count; ++index)
          stringBuilder.Append(", ?");
        stringBuilder.Append(" ) AND `mv`.display_flag = 1");
        return stringBuilder.ToString();
      }
    }
  }
}
