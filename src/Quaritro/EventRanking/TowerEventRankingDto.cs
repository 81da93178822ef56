using System.Collections.Generic;

namespace Quaritro.EventRanking {
    /// <summary>
    /// Server response for the tower ranking screen: floor count, the player's own status, and the
    /// ranking rows for a floor.
    /// </summary>
    public class TowerEventRankingDto : BaseDto {
        /// <summary>
        /// 最大フロア数
        /// </summary>
        public int max_level { get; set; }

        /// <summary>
        /// タワーの状態
        /// </summary>
        public TowerEventRankingStatusData tower_status { get; set; }

        /// <summary>
        /// 各階層のランキング
        /// </summary>
        public List<Quaritro.EventRanking.TowerEventRankingPlayerData> level_rank_list { get; set; }
    }

    /// <summary>
    /// The player's own standing in the tower.
    /// </summary>
    public class TowerEventRankingStatusData
    {
        /// <summary>
        /// 自身のランキング順位
        /// </summary>
        public int level_rank { get; set; }

        /// <summary>
        /// 自身の現在の階層
        /// </summary>
        public int tower_level { get; set; }

        /// <summary>
        /// 自身のクリア階層
        /// </summary>
        public int clear_level { get; set; }
    }

    /// <summary>
    /// One ranking row; deck holds up to one main and two support teams, told apart by main_sub.
    /// </summary>
    public class TowerEventRankingPlayerData
    {
        /// <summary>
        /// プレイヤーのDLAPUID
        /// </summary>
        public int dlap_uid { get; set; }

        /// <summary>
        /// 対象層順位
        /// </summary>
        public int level_rank { get; set; }

        /// <summary>
        /// 総与攻撃力
        /// </summary>
        public int total_param { get; set; }

        /// <summary>
        /// ランキング順位
        /// </summary>
        public int rank { get; set; }

        /// <summary>
        ///  自分自身かどうか
        /// </summary>
        public bool is_self { get; set; }

        /// <summary>
        /// プレイヤーの名前
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// デッキ情報
        /// </summary>
        public List<Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckDto> deck { get; set; }
    }
}
