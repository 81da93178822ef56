/*
 * Master record of a rank string with its needed score and its start and end date strings, plus a
 * Rank enum.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MilkHallRankMasterData
    {
        /// <summary>
        /// Declared in order from SSS as 0 down to G as 9.
        /// </summary>
        public enum Rank
        {
            SSS,
            SS,
            S,
            A,
            B,
            C,
            D,
            E,
            F,
            G,
        }

        public int m_hakoniwa_rank_id;
        public int m_hakoniwa_id;
        public string rank;
        public int need_score;
        public string start_date;
        public string end_date;
    }
}
