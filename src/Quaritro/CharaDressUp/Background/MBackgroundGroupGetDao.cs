/*
 * Supplies the query that reads every background group row whose del_flag is not 1, in the same
 * form as the background query.
 */
using System.Text;

namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// m_background_group取得api(全件)
    /// </summary>
    public class MBackgroundGroupGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT * FROM `m_background_group` WHERE `del_flag` != 1;");
                return sb.ToString();

            }
        }
    }
}
