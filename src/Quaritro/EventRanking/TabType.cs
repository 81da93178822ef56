namespace Quaritro.EventRanking
{
    /// <summary>
    /// タブの種類
    /// </summary>
    public enum TabType
    {
        /// <summary>
        /// 貢献報酬
        /// </summary>
        PointBonus = 0,

        /// <summary>
        /// 順位報酬
        /// </summary>
        RankingBonus = 1,

        /// <summary>
        /// 順位一覧
        /// </summary>
        Ranking = 2,

        /// <summary>
        /// 縁魂祭ランキング
        /// </summary>
        TowerEventRanking = 3
    }
}
