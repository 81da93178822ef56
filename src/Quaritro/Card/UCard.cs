using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Card
{

    /// <summary>
    /// カード
    /// </summary>
    public class UCard
    {
        // マスターデータをキャッシュ(一時領域)
        private MCard _CardData;
        /// <summary>
        /// _CharaData is never read or written in this class.
        /// </summary>
        private CharaData _CharaData;
        private int _card_id;
        private MCardTree _mCardTree;

        /// <summary>
        /// カード情報取得
        /// </summary>
        public int m_card_id
        {
            get
            {
                return _card_id;
            }
            set
            {
                // Clears the cached master row so the next MCard read fetches the new id;
                // _mCardTree is not cleared and keeps the old tree.
                _CardData = null;
                _card_id = value;
            }
        }

        /// <summary>
        /// カード番号
        /// </summary>
        public int card_number { get; set; }

        /// <summary>
        /// 凸見た目表示フラグ
        /// </summary>
        public bool display_limit_break_flag { get; set; }

        /// <summary>
        /// カードマスター
        /// </summary>
        public MCard MCard
        {
            get
            {
                if (_CardData == null)
                {
                    // A missing id leaves the cache null, so every later read queries again.
                    _CardData = MasterDataRepository.card.FindOne(_card_id);
                }
                return _CardData;
            }
        }

        /// <summary>
        /// カード木構成情報取得
        /// </summary>
        public MCardTree MCardTree
        {
            get
            {
                if (_mCardTree == null)
                {
                    var dao = new MCardTreeGetDao();
                    dao.AddParameter(MCard.m_card_tree_id);

                    // Takes the first row; an empty result throws.
                    _mCardTree = dao.Read<MCardTree>()[0];
                }
                return _mCardTree;
            }
        }

        /// <summary>
        /// カードのレア度取得
        /// </summary>
        public CardRarity rarity
        {
            get
            {
                return MCard.rare;
            }
        }

        public string card_name
        {
            get
            {
                return MCard.card_name;
            }
        }

        public int character_id
        {
            get
            {
                return MCard.m_chara_id;
            }
        }

        /// <summary>
        /// キャラクター名
        /// </summary>
        public string chara_name
        {
            get
            {
                return MCard.MChara.chara_name;
            }
        }

        /// <summary>
        /// CardType
        /// </summary>
        public CardType card_type
        {
            get
            {
                return MCard.color;
            }
        }

        /// <summary>
        /// カード木構成ID
        /// </summary>
        public int tree_id
        {
            get
            {
                return MCard.m_card_tree_id;
            }
        }

        private int _card_level;
        /// <summary>
        /// Write-only string setter; non-numeric text throws FormatException. Read the level
        /// through GetCardLevel.
        /// </summary>
        public string card_level
        {
            set
            {
                _card_level = int.Parse(value);
            }
        }

        public int max_level
        {
            get
            {
                // Base cap is the rarity max minus 20, plus 5 per limit break; a max_level of 80
                // with 2 breaks gives 70.
                return MCard.MCardRare.max_level - 20 + limit_break * 5;
            }
        }

        public int limit_break { get; set; }

        public bool protect_flag { get; set; }

        /// <summary>
        /// 限界突破可能数取得
        /// </summary>
        public int max_limit_break_count
        {
            get
            {
                // カードマスターから取得
                return MCard.MCardRare.max_limit_break;
            }
        }

        /// <summary>
        /// カード経験値
        /// </summary>
        private int _card_exp;
        public string card_exp
        {
            set
            {
                _card_exp = int.Parse(value);
            }
        }

        /// <summary>
        /// 次のレベルまでの経験値
        /// </summary>
        public int max_exp
        {
            get
            {
                // At the cap there is no row for the cap level, so the previous level's
                // requirement is shown instead; Find returning null throws.
                if (_card_level == max_level)
                {
                    return MCard.MCardExps.Find(ce => ce.card_level == (_card_level - 1)).need_exp;
                }
                return MCard.MCardExps.Find(ce => ce.card_level == _card_level).need_exp;
            }
        }

        /// <summary>
        /// カードレベル取得
        /// </summary>
        public int GetCardLevel()
        {
            return _card_level;
        }

        public int GetCurrentExp()
        {
            // At the cap the bar reports full by returning max_exp instead of the stored exp.
            if(_card_level == max_level)
            {
                return max_exp;
            }
            return _card_exp;
        }

        public int GetRequiredExp(int targetCardLevel)
        {
            var currentCardLevel = _card_level;
            var currentExp = _card_exp;

            // 目標レベルまでに必要な経験値を取得
            var list = MCard.MCardExps;
            // Sums need_exp for levels currentCardLevel to targetCardLevel - 1, then subtracts exp
            // already earned at the current level; a target at or below the current level gives a
            // negative result.
            var totalNeedExp = list.Where(row => row.card_level >= currentCardLevel && row.card_level < targetCardLevel).Sum(row => row.need_exp);
            //                     |_____________________________________________________________________________________|
            //                                             ↑ 目標レベルに必要な累計経験値

            var result = totalNeedExp - currentExp;
            return result;
        }

        /// <summary>
        /// Bonus values for red, green and blue in that order; zeros until add_params is set.
        /// </summary>
        private List<int> _param_list = new List<int>() { 0, 0, 0 };

        //! 初期S
        public int skill_level { get; set; }

        public MCardSkillLevel MCardSkillLevel
        {
            get
            {
                // First throws when the master has no row for the current skill_level.
                return MCard.MCardSkill.MCardSkillLevels.First(sl => sl.skill_level == skill_level);
            }
        }

        /// <summary>
        /// 初期パラメータ初期P
        /// </summary>
        public List<int> min_params
        {
            get
            {
                // Parsed afresh on every read; values are comma-separated in red, green, blue
                // order.
                return MCard.min_params.Split(',').Select(int.Parse).ToList();
            }
        }

        /// <summary>
        /// 最大パラメータ初期P
        /// </summary>
        public List<int> max_params
        {
            get
            {
                return MCard.max_params.Split(',').Select(int.Parse).ToList();
            }
        }

        /// <summary>
        /// Power
        /// </summary>
        public int power
        {
            get
            {
                return GetAttributeValue(CardType.red);
            }
        }

        /// <summary>
        /// Technique
        /// </summary>
        public int technique
        {
            get
            {
                return GetAttributeValue(CardType.green);
            }
        }

        /// <summary>
        /// Speed
        /// </summary>
        public int speed
        {
            get
            {
                return GetAttributeValue(CardType.blue);
            }
        }

        /// <summary>
        /// 与えられたカード属性値を取得する
        /// </summary>
        /// <param name="cardType">カード属性種別</param>
        /// <returns>与えられたカード属性値</returns>
        public int GetAttributeValue(CardType cardType)
        {
            // Only red, green and blue are valid; they map to list indexes 0 to 2 through their
            // enum value minus 1.
            if (new[] { CardType.red, CardType.green, CardType.blue }.Contains(cardType) == false)
            {
                throw new InvalidOperationException("想定されないカード属性です：" + cardType);
            }

            var min_param_value = min_params[(int)cardType - 1];
            var max_param_value = max_params[(int)cardType - 1];
            var add_param_value = _param_list[(int)cardType - 1];
            // Linear interpolation from min at level 1 to max at the rarity's max_level, plus the
            // bonus, truncated; min 100, max 300, max_level 51 at level 26 gives 100 + 200/50*25 =
            // 200. A max_level of 1 divides by zero in float.
            var result = (int)(min_param_value + (max_param_value - min_param_value) / ((float)MCard.MCardRare.max_level - 1) * (_card_level - 1) + add_param_value);
            return result;
        }

        /// <summary>
        /// 能力値合計
        /// </summary>
        public int total_attributes
        {
            get
            {
                return power + technique + speed;
            }
        }

        /// <summary>
        /// 初期PJ
        /// </summary>
        public string add_params
        {
            set
            {
                // Replaces all three bonus values; the string must hold at least three
                // comma-separated integers or stat lookups go out of range.
                _param_list = value.Split(',').Select(int.Parse).ToList();
            }
        }

        /// <summary>
        /// 開放済みノード一覧ノ
        /// </summary>
        public string opened_node_id_list { get; set; }

        /// <summary>
        /// 開放済みノード数
        /// </summary>
        public int node_release_count
        {
            get
            {
                // Null or empty means no opened nodes.
                if (string.IsNullOrEmpty(opened_node_id_list)) return 0;
                var node_ids = opened_node_id_list.Split(',');
                var opened_node_ids_list = new List<int>();
                foreach (var node_id in node_ids)
                {
                    var val = 0;
                    // Entries that fail to parse, such as blanks from a trailing comma, are not
                    // counted.
                    if (Int32.TryParse(node_id, out val))
                    {
                        opened_node_ids_list.Add(val);
                    }
                }
                return opened_node_ids_list.Count;
            }
        }
    }
}
