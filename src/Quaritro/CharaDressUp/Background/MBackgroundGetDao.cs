/*
 * Supplies the query that reads every background master row whose del_flag is not 1.
 */
using System.Linq;
using System.Text;

namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// m_background取得api(全件)
    /// </summary>
    public class MBackgroundGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("SELECT * FROM `m_background` WHERE `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }
}
