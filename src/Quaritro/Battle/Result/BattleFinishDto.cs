/*
 * Result of finishing a battle as returned by the server. It holds the battle_result flag, the
 * earned points and drops, each character's intimacy changes and the cooperator. It also carries
 * festival point and tower level bonuses, encounter data, and the parameters for replaying the
 * quest.
 */
using Quaritro.Card;
using Quaritro.Fes;
using Quaritro.Model;
using Quaritro.Quest;
using System.Collections.Generic;

namespace Quaritro.Battle.Result
{
    public class BattleFinishDto : BaseDto
    {
        public class Intimacy
        {
            public class IntimacyPt
            {
                public int before { get; set; }
                public int after { get; set; }
                public int max { get; set; }
            }

            public int m_chara_id { get; set; }

            public class IntimacyExp
            {
                public int before { get; set; }
                public int after { get; set; }
                public int add { get; set; }
                public int before_progress { get; set; }
                public int after_progress { get; set; }
                public int max { get; set; }
            }

            public IntimacyPt intimacy { get; set; }

            public IntimacyExp intimacy_exp { get; set; }
        }


        public class FesGiveBonus : GiveBonus
        {
            public int need_point { get; set; }
        }


        public bool battle_result { get; set; }

        public class battleBonusInfo
        {
            public class Point
            {
                public int battle_point;
                public int bonus_battle_point;
                public int specific_card_point;
                public int item_bonus_point;

                public int Sum
                {
                    // Total of the four point parts; for example, 100 battle, 20 bonus, 10 card
                    // and 5 item points give 135.
                    get { return battle_point + item_bonus_point + bonus_battle_point + specific_card_point; }
                }
            }

            public Point point;
            public Point fes_point;

            /// <summary>
            /// 獲得報酬リスト
            /// </summary>
            public List<GiveBonus> drop_list;

            /// <summary>
            /// drop_list starts as an empty list.
            /// </summary>
            public battleBonusInfo()
            {
                drop_list = new List<GiveBonus>();
            }

            /// <summary>
            /// A fes_point block marks a festival result, and PointInfo then returns it instead of
            /// point.
            /// </summary>
            public bool IsFes => fes_point != null;
            public Point PointInfo => IsFes ? fes_point : point;
        }

        public battleBonusInfo battle_bonus_info;

        public ListUserData cooperator;

        public List<Intimacy> intimacy_list { get; set; }

        public List<FesBonusDto.FesBonusLists.PointBonus> get_fes_point_bonus_list { get; set; }

        public FesEncountBattleInfo encount_battle_info { get; set; }
        public QuestPlayPostParameter replay_quest_info { get; set; }

        /// <summary>
        /// タワーイベントのレベルボーナス
        /// </summary>
        public List<TowerEventResultBonusData> get_fes_tower_level_bonus_list { get; set; }

        public BattleFinishDto()
        {
            // intimacy_list starts as an empty list.
            intimacy_list = new List<Intimacy>();
        }
    }
}
