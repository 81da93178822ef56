namespace Quaritro
{
    /// <summary>
    /// The values are explicit, so members can be reordered freely, but each number must stay
    /// unique. NoCardSort, 0, is the default for an unset field.
    /// </summary>
    public enum SortSceneGroup
    {
        /// <summary>
        /// ソートなし
        /// </summary>
        NoCardSort = 0,

        /// <summary>
        /// クエスト
        /// </summary>
        Quest = 1,

        /// <summary>
        /// バトル
        /// </summary>
        Battle = 2,

        /// <summary>
        /// お気に入り
        /// </summary>
        Favorite = 3,

        /// <summary>
        /// 一座情報
        /// </summary>
        MilkHall = 4,

        /// <summary>
        /// 目覚め
        /// </summary>
        Awake = 5,

        /// <summary>
        /// 成長の道
        /// </summary>
        CardTree = 6,

        /// <summary>
        /// 育成
        /// </summary>
        LevelUp = 7,

        /// <summary>
        /// 調伏
        /// </summary>
        CardDiscard = 8,

        /// <summary>
        /// カード一覧
        /// </summary>
        CardList = 9,
        
        /// <summary>
        /// 進化先カード一覧
        /// </summary>
        EvolveCardList = 10
    }
}
