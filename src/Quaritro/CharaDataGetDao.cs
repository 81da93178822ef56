/*
 * Builds a query for m_chara rows by a list of ids, one placeholder per parameter, skipping rows
 * whose del_flag is 1.
 */
namespace Quaritro
{
    using System.Text;

    public class CharaDataGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                StringBuilder builder = new StringBuilder("SELECT * FROM `m_chara` WHERE `m_chara_id` IN ( ?");
                // Starts after the first ?, so three parameters give "( ?, ?, ? )".
                for (int i = 1; i < base.Parameter.Count; i++)
                {
                    builder.Append(", ?");
                }
                builder.Append(" ) AND `del_flag` != 1;");
                return builder.ToString();
            }
        }
    }
}
