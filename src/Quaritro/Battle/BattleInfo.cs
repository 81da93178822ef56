/*
 * Holds the data objects passed around starting a battle: stamina cost and shortage popup,
 * cooperator details, the play response, per-slot deck skill state, active-effect labels, tower
 * transition arguments and the post parameter for the battle info request. These types carry no
 * logic; other code fills and reads them. BattlePlayController reads BattlePlayDto.last_bonus to
 * decide whether a bonus tap stage follows the battle. When a lost battle sends the player back to
 * deck selection, it builds a new BattleInfoPostParameter from the play request's battle and
 * cooperator IDs.
 */
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Model;
using Quaritro.Quest;

namespace Quaritro.Battle
{
    /// <summary>
    /// バトル開始画面の情報
    /// </summary>
    public class BattleInfo
    {
        /// <summary>
        /// スタミナ
        /// </summary>
        public int stamina_m_item_id { get; set; }  // 回復アイテムID
        public int stamina_cost { get; set; }
        public List<AreaCostData> display_cost_list { get; set; }
        public PopupBody less_stamina_popup { get; set; }
    }

    /// <summary>
    /// 協力者
    /// </summary>
    public class CooperatorInfo
    {
        public int dlap_uid { get; set; }
        public bool is_friend { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public int point { get; set; }
        public int total_param { get; set; }
        public CardSummaryDto card { get; set; }
        public List<int> set_glory_list { get; set; }
        public MBattle MBattle { get; set; }
        public bool IsFirstCooperator { get; set; }  // サーバーから参照するのではなくクライアント側で保持する用
    }

    /// <summary>
    /// バトル開始情報
    /// </summary>
    public class BattlePlayDto : BaseDto
    {
        public bool is_clear { get; set; }
        /// <summary>
        /// When true, BattlePlayController runs a bonus tap stage after the battle effects instead
        /// of sending the finish request at once with score -1. It also calls RegisterDownloadInfo
        /// on entry and may end the tap tutorial after a win.
        /// </summary>
        public bool last_bonus { get; set; }
    }

    /// <summary>
    /// バトルのデッキ情報
    /// </summary>
    public class BattleDeckInfo
    {
        public List<int> param_list { get; set; }

        /// <summary>
        /// ステータスのチャンスリンクスキル[スロット番号][効果中のリンクスキルID]
        /// </summary>
        public int[][] link_skill_id_list { get; set; }

        /// <summary>
        /// ステータスのリンクスキル[スロット番号][効果中のカードスキルID]
        /// </summary>
        public int[][] deck_skill_id_list { get; set; }
        public List<int> specify_param_list { get; set; }

        public List<int> challenge_count_boost_list { get; set; }
    }

    /// <summary>
    /// Pairs a flag saying whether an active effect is running with the label text shown for it.
    /// </summary>
    public class ActiveEffectInfo
    {
        /// <summary>
        /// アクティブ効果発動中であるか
        /// </summary>
        public bool is_active_effect { get; set; }

        /// <summary>
        /// ラベルのテキスト
        /// </summary>
        public string label_text { get; set; }
    }

    /// <summary>
    /// 塔関連への遷移に必要な引数をまとめたもの
    /// </summary>
    public class TowerBattleInfo
    {
        /// <summary>
        /// リーダーのキャラクターID
        /// </summary>
        public int leader_chara_id { get; set; }
        /// <summary>
        /// ステージクリア済であるか
        /// </summary>
        public bool is_level_clear { get; set; }
        /// <summary>
        /// 塔階層
        /// </summary>
        public int tower_level { get; set; }
        /// <summary>
        /// ボーナス挑戦回数
        /// </summary>
        public int challenge_count { get; set; }
        /// <summary>
        /// ボーナス最大挑戦回数
        /// </summary>
        public int max_challenge_count { get; set; }
    }
    /// <summary>
    /// バトル開始画面用のポスト情報
    /// </summary>
    public class BattleInfoPostParameter
    {
        /// <summary>
        /// バトル場所ID
        /// </summary>
        public int m_battle_id { get; set; }

        /// <summary>
        /// 助っ人プレイヤー
        /// </summary>
        public int cooperator_id { get; set; }
    }
}
