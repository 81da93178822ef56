/*
 * Adds values derived from master data to a user's card row. Each value is loaded lazily on first
 * read and kept in a private cache field. MCard is looked up by _card_id. Rarity, MCardRare and
 * MCardParamDetail follow from it together with evolve_count. Power, tech and speed are then
 * interpolated from the parameter ranges by card level. Setting m_card_id clears every cache, and
 * setting evolve_count clears the caches that depend on rarity, so both setters must stay in step
 * with any new cached field. Node counts and skill text come from DAO queries. The remaining
 * settable properties hold deck and list display state for thumbnails.
 */
using System;
using System.Collections.Generic;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UnityEngine;
using RALDATOR.UI;
using System.Linq;
using Quaritro.Common;
using Quaritro.Model;

namespace Quaritro.Card
{
    /// <summary>
    /// カードのサマリー情報DTO
    /// </summary>
    public class CardSummaryDto : UserCardDto
    {

        /// <summary>
        /// Master card row for _card_id, loaded on the first read of MCard.
        /// </summary>
        private MCard _CardData;
        /// <summary>
        /// Null means not yet queried; all_node_count fills it once.
        /// </summary>
        private int? _allNodeCount;


        /// <summary>
        /// Carries over the cached master row and node count, so a clone made by Clone does not
        /// query them again.
        /// </summary>
        public CardSummaryDto(CardSummaryDto src_)
            :base((UserCardDto)src_)
        {
            _CardData = src_._CardData;
            _allNodeCount = src_._allNodeCount;
        }

        public CardSummaryDto()
        {
        }

        /// <summary>
        /// カードIDリスト
        /// </summary>
        public override int m_card_id
        {
            get { return _card_id; }
            set
            {
                // The cached card data belongs to the old id, so it is dropped and reloaded for
                // the new id.
                _CardData = null;
                _allNodeCount = null;
                _mCardTree = null;
                _mCardRare = null;
                _mCardParamDetail = null;
                _evolvedRarityValue = null;
                _skillData = null;
                _card_id = value;
            }
        }

        /// <summary>
        /// カード名
        /// </summary>
        public string card_name
        {
            // Reading the name triggers the MCard lookup if it has not been cached yet.
            get { return MCard.card_name; }
        }

        /// <summary>
        /// カードの最小値リスト（1：POWER、2：TECH、3：SPEED）
        /// </summary>
        public List<int> min_params
        {
            get
            {
                // The list is parsed again on every read. For example, "10,20,30" becomes
                // [10,20,30], with index 0 power, 1 tech and 2 speed. A non-numeric entry makes
                // int.Parse throw a FormatException.
                return MCardParamDetail.min_params.Split(',').Select(int.Parse).ToList();
            }
        }


        /// <summary>
        /// カードの最大値リスト（1：POWER、2：TECH、3：SPEED）
        /// </summary>
        public List<int> max_params
        {
            get
            {
                return MCardParamDetail.max_params.Split(',').Select(int.Parse).ToList();
            }
        }


        /// <summary>
        /// カードレアリティ
        /// </summary>
        public CardRarity rarity
        {
            get
            {
                // An evolved card's rarity is computed from the original one, while an unevolved
                // card reads it straight from master data.
                return evolve_count > 0 ? _evolvedRarity : original_rarity;
            }
        }

        /// <summary>
        /// Null means not computed; the m_card_id and evolve_count setters reset it.
        /// </summary>
        private CardRarity? _evolvedRarityValue;
        private CardRarity _evolvedRarity
        {
            get
            {
                if (_evolvedRarityValue != null) return (CardRarity)_evolvedRarityValue;

                // This moves up the enum by the evolve count. For example, an original value of 2
                // with one evolution gives 3. A result at or above the last CardRarity value is
                // clamped to that value.
                var evolvedValue = (int)original_rarity + evolve_count;
                if (evolvedValue >= (int)max_rarity)
                {
                    //このケースは存在しない筈
                    _evolvedRarityValue = max_rarity;
                }
                else
                {
                    _evolvedRarityValue = EnumUtil.IntToEnum<CardRarity>(evolvedValue);
                }

                return (CardRarity)_evolvedRarityValue;
            }

        }

        /// <summary>
        /// カードレアリティ進化と関係ない、もともとのカードレアリティ
        /// </summary>
        public CardRarity original_rarity
        {
            get { return MCard.rare; }
        }


        /// <summary>
        /// カード最大レアリティ
        /// </summary>
        public CardRarity max_rarity
        {
            get
            {
                // The highest rarity is taken as the last value returned by EnumUtil.GetValues.
                return EnumUtil.GetValues<CardRarity>().LastOrDefault();
            }
        }

        /// <summary>
        /// 全ノード数
        /// </summary>
        public int all_node_count
        {
            get
            {
                if (_allNodeCount == null)
                {
                    // The query runs only once per card id, and it expects at least one result
                    // row.
                    var dao = new AllNodeCountDao();
                    dao.AddParameter(_card_id);
                    var data = dao.Read<AllNodeCountDto>();
                    _allNodeCount = data[0].count;
                }
                return (int)_allNodeCount;
            }
        }


        /// <summary>
        /// 開放可能な全ノード数
        /// </summary>
        public int all_node_count_considered_limit_break
        {
            get
            {
                // This is not cached, so it queries on every read. An evolved card passes the rare
                // table's maximum limit break, while other cards pass their current limit_break.
                // If the first row is null, it falls back to the uncapped all_node_count.
                var dao = new AllNodeCountConsideredLimitBreakDao();
                dao.AddParameter(_card_id);
                var limitBreakCardRare = evolve_count >= 1 ? this.max_limit_break_count : limit_break;
                dao.AddParameter(limitBreakCardRare);
                var data = dao.Read<AllNodeCountConsideredLimitBreakDto>();
                return data[0] != null ? data[0].count : all_node_count;
            }
        }

        /// <summary>
        /// 解放済みノードの数
        /// </summary>
        public int node_release_count
        {
            get
            {
                // A null or empty list counts as 0; for example, "1,4,9" counts as 3.
                if (string.IsNullOrEmpty(opened_node_id_list)) return 0;
                return (StringUtil.ConvertToListFromString<int>(opened_node_id_list, ',')).Count;
            }
        }

        /// <summary>
        /// パワーアップフラグ
        /// </summary>
        public bool power_up_flag
        {
            get
            {
                // An explicit icon type takes precedence: a value of none means no power-up. The
                // area-specific lookup comes next, and the master data date window is checked
                // last.
                if (specify_icon_type != null)
                {
                    return specify_icon_type != CardSpecifyType.none;
                }

                if (UCardSpecifyParam.Exists())
                {
                    //このカードが特定エリアでパワーアップ中かどうか調べる
                    SpecifyCardInfo info = UCardSpecifyParam.Instance.GetInfo(card_number);
                    return info != null;
                }

                //特殊パワーアップ中かどうか調べる
                var nowDate = SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date;
                // Both ends of the display window are inclusive.
                return MCard.specify_display_start_date <= nowDate && nowDate <= MCard.specify_display_end_date;
            }
        }

        /// <summary> リーダーのカードかどうか </summary>
        public bool leader_flag { get; set; }

        /// <summary> カードタイプ </summary>
        public CardType card_type { get { return MCard.color; } }

        /// <summary> キャラクターID </summary>
        public int character_id { get { return MCard.m_chara_id; } }

        /// <summary> キャラクターの名前 </summary>
        public string chara_name { get { return MCard.MChara.chara_name; } }

        /// <summary> POWERパラメータをmin_params, max_paramsから計算して取得する</summary>
        public int power
        {
            // Power uses index 0 of the parameter lists, because red is 1 and one is subtracted
            // from it.
            get { return GetAttributeValue(CardType.red); }
        }

        /// <summary> TECHパラメータをmin_params, max_paramsから計算して取得する</summary>
        public int technique
        {
            get { return GetAttributeValue(CardType.green); }
        }

        /// <summary> SPEEDパラメータをmin_params, max_paramsから計算して取得する</summary>
        public int speed
        {
            get { return GetAttributeValue(CardType.blue); }
        }

        /// <summary> POWERパラメータ（特殊パワーアップ分を段階加算）</summary>
        public int power_specify
        {
            get { return GetAttributeSpecifyValue(CardType.red); }
        }

        /// <summary> TECHパラメータ（特殊パワーアップ分を段階加算）</summary>
        public int technique_specify
        {
            get { return GetAttributeSpecifyValue(CardType.green); }
        }

        /// <summary> SPEEDパラメータ（特殊パワーアップ分を段階加算）</summary>
        public int speed_specify
        {
            get { return GetAttributeSpecifyValue(CardType.blue); }
        }

        /// <summary>
        /// 属性からカード攻撃力を取得する。
        /// 属性は1~3であり、red:POWER, green:TECHNIQUE, blue:SPEED を表す。
        /// </summary>
        /// <param name="cardType">カードタイプ。red, green, blueのどれか。</param>
        /// <returns>引数で指定された攻撃属性の値</returns>
        public int GetAttributeValue(CardType cardType)
        {
            // Enum.IsDefined rejects values that are not declared in CardType, before the value
            // minus one is used as a list index.
            if (!Enum.IsDefined(typeof(CardType), cardType))
            {
                throw new System.InvalidOperationException("想定されないカード属性です：" + cardType);
            }

            var min_param = min_params[(int)cardType - 1];
            var max_param = max_params[(int)cardType - 1];
            var param = this._param_list[(int)cardType - 1];
            var param_specify = GetAttributeSpecifyValue(cardType);

            // The value is linear in level from min at level 1 to max at the rare table's
            // max_level, then the bonuses are added. For example, min 100, max 300, max_level 11
            // and level 6 give 100 + 200/10*5 = 200, plus param and param_specify. The cast to int
            // truncates the result.
            return (int)(min_param + (max_param - min_param) / (float)(MCardRare.max_level - 1) * (card_level - 1) + param + param_specify);
        }

        /// <summary>
        /// 属性からカード攻撃力の、特定のエリアにおけるパワーアップ分を段階加算した値を取得する
        /// </summary>
        private int GetAttributeSpecifyValue(CardType cardType)
        {
            if (!Enum.IsDefined(typeof(CardType), cardType))
            {
                throw new System.InvalidOperationException("想定されないカード属性です：" + cardType);
            }
            var param_specify = 0;
            // With no specify bonus list the bonus is 0.
            if (specify_params != null)
            {
                param_specify = specify_params[(int)cardType - 1];
            }

            return param_specify;
        }

        /// <summary> 総攻撃力（リーダースキルなどの予測を）</summary>
        public int total_attributes
        {
            get
            {
                // This is the sum of the three computed stats, so each one includes its param and
                // specify bonuses.
                return power + technique + speed;
            }
        }

        /// <summary> NEWフラグ </summary>
        public bool new_flag { get; set; }

        /// <summary> 
        /// 進化回数。
        /// null代入は不可。
        /// 併せて、値が現在と違う場合キャッシュされていたカードレアリティ関連情報を削除してから代入される。
        /// </summary>
        public override int evolve_count
        {
            get { return _evolve_count; }
            set
            {
                // Caches are cleared only when the value actually changes, and only those that
                // depend on evolve_count: rare info, param detail and evolved rarity.
                if (_evolve_count != value)
                {
                    _mCardRare = null;
                    _mCardParamDetail = null;
                    _evolvedRarityValue = null;
                }
                _evolve_count = value;
            }
        }

        private CardSkillData _skillData = null;
        /// <summary>
        /// スキル現在値のDTO
        /// </summary>
        public CardSkillData skillData
        {
            get
            {
                // The result is kept after the first query, which used the card id and skill_level
                // current at that time.
                if (_skillData != null)
                    return _skillData;

                var dao = new CardSkillDataGetDao();
                dao.AddParameter(_card_id);
                dao.AddParameter(skill_level);
                var data = dao.Read<CardSkillData>();
                _skillData = data[0];

                return _skillData;
            }
        }

        /// <summary>
        /// カード遷移ツリーID
        /// </summary>
        public int tree_id
        {
            get { return MCard.m_card_tree_id; }
        }


        public Quaritro.Model.MCard MCard
        {
            get
            {
                if (_CardData == null)
                {
                    _CardData = Quaritro.Model.MasterDataRepository.card.FindOne(_card_id);
                }
                return _CardData;
            }
        }

        /// <summary>
        /// カード効果情報（今の効果が知りたい場合はskillLevelプロパティを使用）
        /// </summary>
        public Quaritro.Model.MCardSkillLevel MCardSkillLevel
        {
            get
            {
                // First throws an InvalidOperationException when no level row matches the current
                // skill_level.
                return MCard.MCardSkill.MCardSkillLevels.First(l => l.skill_level == this.skill_level);
            }
        }

        /// <summary>
        /// キャラの詳細（各レアリティごとに存在）
        /// </summary>
        public Quaritro.Model.MCharaDetail MCharaDetail
        {
            get
            {
                return MCard.MCharaDetail;
            }
        }

        /// <summary>
        /// カード遷移ツリー
        /// </summary>
        public Quaritro.Model.MCardTree MCardTree
        {
            get
            {
                if (_mCardTree == null)
                {
                    _mCardTree = Quaritro.Model.MasterDataRepository.cardTree.FindOne(tree_id);
                }
                return _mCardTree;
            }
        }

        /// <summary>
        /// カードレア情報
        /// </summary>
        public Quaritro.Model.MCardRare MCardRare
        {
            get
            {
                if (_mCardRare == null)
                {
                    // The row is keyed by rarity, which depends on evolve_count; this is why the
                    // evolve_count setter clears it.
                    _mCardRare = Quaritro.Model.MasterDataRepository.cardRare.FindOne(rarity);
                }
                return _mCardRare;
            }
        }

        /// <summary>
        /// カードの進化ごとの最小、最大値
        /// </summary>
        public Quaritro.Model.MCardParamDetail MCardParamDetail
        {
            get
            {
                if (_mCardParamDetail == null)
                {
                    var mCardParamDetails = Quaritro.Model.MasterDataRepository.cardParamDetail.FindAll();
                    if (mCardParamDetails != null && mCardParamDetails.Count() > 0)
                    {
                        // The detail must match both the card's param id and the current evolve
                        // count. If no row matches, the cache stays null and the next read
                        // searches again.
                        _mCardParamDetail = mCardParamDetails.FirstOrDefault(d => d.m_card_param_id == MCard.m_card_param_id && d.evolve_count == evolve_count);
                    }
                }

                return _mCardParamDetail;
            }
        }


        /// <summary>
        /// 限界突破の回数--m_card_rare.limit_break: 限界突破回数
        /// </summary>
        public int max_limit_break_count
        {
            get { return MCardRare.max_limit_break; }
        }


        /// <summary>
        /// 最大レベル--m_card_rare.level_max: 最大レベル
        /// </summary>
        public int max_level
        {
            // The maximum level grows with limit_break through the rare table.
            get { return MCardRare.GetMaxLevelConsideredLimitBreak(limit_break); }
        }

        /// <summary>
        /// 最大経験値
        /// </summary>
        public int max_exp
        {
            get
            {
                var expCount = 0;
                Quaritro.Model.MCardExp exp = new Quaritro.Model.MCardExp();
                // At or above the level cap, the previous level's requirement is used. For
                // example, with a cap of 50 at level 50, the row for level 49 is read. If no row
                // is found, the result is 0.
                if (card_level >= max_level)
                {
                    // 1つ前のレベル
                    exp = MCard.MCardExps.FirstOrDefault(ce => ce.card_level == card_level - 1);
                }
                else
                {
                    // レベル
                    exp = MCard.MCardExps.FirstOrDefault(ce => ce.card_level == card_level);
                }

                if (exp != null)
                {
                    expCount = exp.need_exp;
                }

                return expCount;
            }
        }


        /// <summary>
        /// レベルに応じた次Exp加味した現在Exp
        /// </summary>
        public int GetCurrentExp()
        {
            // 現在のレベルが上限ならmax_expを返す
            if (card_level >= max_level)
            {
                // At the cap, the current exp is reported as the full requirement, so a gauge
                // drawn from the two values reads as full.
                return max_exp;
            }
            return card_exp;

        }

        /// <summary>
        /// カードオーナーのuid。カードをクリックした後の遷移先画面などのために使う。
        /// </summary>
        public int OwnerUid { get; set; }

        /// <summary> デッキ表示上のカテゴリー区分 /// アクセスが多いのでキャッシュにためておく。
        /// GC防止のためstaticでstring.Intern済みの定数（DeckCategory）を代入する
        /// </summary>
        public string DisplayDeckCategory { get; set; }

        /// <summary> デッキ表示上のデッキ番号 </summary>
        public int DisplayDeckNumber { get; set; }

        /// <summary> 売却額 </summary>
        public int SellPrice { get { return MCardRare.base_price * (limit_break + 1); } }

        /// <summary>
        /// デッキに設定されていればtrue、されていなければfalseを返す。
        /// DATA.card_list[index] は読み込み時ユーザー所持カードのみなので、
        /// リーダー中かどうかはこのプロパティに委ねられる。
        /// </summary>
        public bool InDeck
        {
            get
            {
                var active = true;
                if (deck_list == null) return false;
                // Quest, battle and tower decks must match both the category and the deck number.
                // Milkhall matches the category alone. Any other category, including null, falls
                // back to comparing use_flag with true.
                switch (DisplayDeckCategory)
                {
                    case "quest":
                    case "battle":
                    case "tower":
                        return deck_list.Any(d => d.deck_category == DisplayDeckCategory && d._deck_number == DisplayDeckNumber);
                    case "milkhall":
                        return deck_list.Any(d => d.deck_category == DisplayDeckCategory);
                    default:
                        return use_flag == active;
                }
            }
        }

        /// <summary>
        /// キャラクターレベルアップに必要な経験値
        /// </summary>
        /// <returns>次にカードレベルにまで上げるのに必要な経験値</returns>
        public int GetRequiredExp(int targetCardLevel)
        {
            int currentCardLevel = card_level;
            int currentExp = card_exp;

            List<MCardExp> rowList = MCard.MCardExps;
            // This adds need_exp for each level from the current one up to the level below the
            // target, then subtracts the exp already earned. For example, level 3 with 40 exp and
            // a target of 5, where the rows need 100 and 150, gives 250 - 40 = 210. A target at or
            // below the current level gives -card_exp.
            int needTotalExp = rowList.Where(row => row.card_level >= currentCardLevel && row.card_level < targetCardLevel).Sum(row => row.need_exp);
            int needExp = needTotalExp - currentExp;

            return needExp;
        }

        /// <summary> 選択可能なカードかどうか </summary>
        public bool IsSelectable { get; set; }

        /// <summary> 非表示にするかどうか </summary>
        public bool ShouldHide { get; set; }

        /// <summary> 進化可能かチェック </summary>
        public bool isEnableEvolve { get; set; }

        /// <summary>
        /// 特殊パワーアップのアイコン
        /// </summary>
        public int[] specify_params
        {
            get
            {
                // A value assigned through the setter wins. Otherwise the area lookup runs on
                // every read and is not stored.
                if (_specify_params != null)
                {
                    return _specify_params;
                }

                if (UCardSpecifyParam.Exists())
                {
                    SpecifyCardInfo info = UCardSpecifyParam.Instance.GetInfo(card_number);
                    if (info != null)
                    {
                        return info.specify_params;
                    }
                }
                return null;
            }
            set
            {
                _specify_params = value;
            }
        }

        /// <summary>
        /// 既にパワーアップアイコンが存在しているときは、ここにtype = noneを代入する。
        /// </summary>
        public CardSpecifyType? specify_icon_type { get; set; }

        private int _evolve_count;

        private MCardTree _mCardTree;

        private MCardRare _mCardRare;

        private MCardParamDetail _mCardParamDetail;

        /// <summary>
        /// This is set only through the specify_params setter.
        /// </summary>
        private int[] _specify_params;

        public object Clone()
        {
            // The copy goes through the copy constructor, so the cached master row and node count
            // are shared with the clone.
            return new CardSummaryDto(this);
        }
    }


    /// <summary>
    /// 汎用カード情報データセット
    /// </summary>
    public class CardSkillData
    {
        /// <summary>
        /// Holds the name and description read from the card skill query.
        /// </summary>
        public CardSkillData()
        {
        }

        /// <summary>
        /// スキル名
        /// </summary>
        public string name { set; get; }
        /// <summary>
        /// スキル説明
        /// </summary>
        public string description { set; get; }
    }
}
