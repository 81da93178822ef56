/*
 * Supplies the query the base DAO runs against the master database: every m_bgm row whose del_flag
 * is not 1.
 */
using System.Text;

namespace Quaritro.CharaDressUp.BGM
{
    /// <summary>
    /// BGMマスター
    /// </summary>
    public class MBgmGetDao : MasterDBSqliteDao
    {
        /// <summary>
        /// クエリ
        /// </summary>
        protected override string Query
        {
            get
            {
                var sb = new StringBuilder("SELECT * FROM `m_bgm` WHERE `del_flag` != 1;");

                return sb.ToString();
            }
        }
    }
}
