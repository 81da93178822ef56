/*
 * Holds the point-bonus and ranking-bonus lists for a fes, plus the ranking and user status.
 * Normal and revival payloads share one shape: setter-only alias properties write into the same
 * backing property whichever key is assigned. Point bonuses resolve their master entry through the
 * current fes held by ContentsDataManager.
 */
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Fes
{
    public class FesBonusDto : BaseDto
    {
        public class FesBonusLists
        {
            public class PointBonus
            {
                public int fes_point_bonus_id { get; set; }

                /// <summary>
                /// Both this setter and the revival one below write fes_point_bonus_id, so the last
                /// one assigned wins.
                /// </summary>
                public int m_fes_point_bonus_id
                {
                    set { fes_point_bonus_id = value; }
                }
                public int m_revival_fes_point_bonus_id
                {
                    set { fes_point_bonus_id = value; }
                }
                public int need_point { get; set; }
                public bool get_flag { get; set; }
                public bool isLast { get; set; }
                public FesPointBonus FesPointBonus
                {
                    get
                    {
                        // List.Find returns null when the current fes has no bonus with this id.
                        // CurrentMFes must already be set when this is read.
                        return SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.FesPointBonuses.Find(bonus => bonus.fes_point_bonus_id == fes_point_bonus_id);
                    }
                }
            }

            public class RankingBonus
            {
                public int rank_min { get; set; }
                public int rank_max { get; set; }
                public List<int> m_fes_ranking_bonus_id_list { get; set; }
                public int hurdle_point { get; set; }

                public bool IsTarget(int userRank)
                {
                    // Both bounds are inclusive. With rank_min 1 and rank_max 10, ranks 1 and 10
                    // match and rank 11 does not.
                    return rank_min <= userRank && userRank <= rank_max;
                }
            }

            public List<PointBonus> point_bonus_list { get; set; }
            public List<RankingBonus> ranking_bonus_list { get; set; }
        }

        public FesBonusLists fes_bonus_lists { get; set; }
        public FesBonusLists revival_fes_bonus_lists
        {
            // Redirects revival lists into fes_bonus_lists, so readers check only that one
            // property.
            set { fes_bonus_lists = value; }
        }

        public FesRanking fes_ranking { get; set; }
        public FesRankUser fes_status { get; set; }
        public FesRankUser revival_fes_status
        {
            set { fes_status = value; }
        }
    }
}
