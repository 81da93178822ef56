/*
 * Reads player rank rows from the master database for a set of rank values.
 */
using System.Text;
using UnityEngine;

namespace Quaritro
{
    /// <summary>
    /// Holds one rank's required experience and its stamina, battle point and friend caps.
    /// </summary>
    public class PlayerRankDto
    {
        public int rank { get; set; }
        public int need_exp { get; set; }
        public int max_ap { get; set; }
        public int max_bp { get; set; }
        public int max_friend { get; set; }
    }

    public class PlayerRankGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                // One ? placeholder per parameter: 3 parameters give IN ( ?, ?, ? ), while 0 or 1
                // still give a single ?. Rows whose del_flag is 1 are left out.
                var sb = new StringBuilder("SELECT * FROM `m_player_rank` WHERE `rank` IN ( ?");
                for (var i = 1; i < Parameter.Count; i++)
                {
                    sb.Append(", ?");
                }
                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }
}
