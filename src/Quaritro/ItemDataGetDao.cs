/*
 * Builds the SQL for reading m_item master rows. With no parameters it reads every row; otherwise
 * it reads rows whose id matches one placeholder per parameter and whose del_flag is not 1.
 */
namespace Quaritro
{
    public class ItemDataGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                if (Parameter.Count == 0)
                {
                    return "SELECT * FROM `m_item`";
                }
                // Three parameters give IN ( ?, ?, ? ).
                System.Text.StringBuilder text = new System.Text.StringBuilder("SELECT * FROM `m_item` WHERE `m_item_id` IN ( ?");
                for (int i = 1; i < Parameter.Count; i++)
                {
                    text.Append(", ?");
                }
                text.Append(" ) AND `del_flag` != 1;");
                return text.ToString();
            }
        }
    }
}
