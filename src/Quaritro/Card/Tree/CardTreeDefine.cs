namespace Quaritro.Card.Tree
{
    /// <summary>
    /// ボーナスの種別
    /// </summary>
    public enum BonusType
    {
        /// <summary>
        /// 背景
        /// </summary>
        background = 1,

        /// <summary>
        /// 技
        /// </summary>
        skill = 2,

        /// <summary>
        /// ストーリー
        /// </summary>
        story = 3,

        /// <summary>
        /// 衣装
        /// </summary>
        costume = 4,

        /// <summary>
        /// ボイス
        /// </summary>
        voice = 5,

        /// <summary>
        /// 縁魂/星魂/カード
        /// </summary>
        card = 6,

        /// <summary>
        /// アイテム
        /// </summary>
        item = 7,
    }

    /// <summary>
    /// 成長の道の花の開放コスト種別
    /// </summary>
    public enum CostType
    {
        /// <summary>
        /// 月フクロウ
        /// </summary>
        gem,

        /// <summary>
        /// アイテム
        /// </summary>
        item,
    }

    /// <summary>
    /// 縁魂/星魂の成長の道の花の開放条件の種別
    /// </summary>
    public enum ReleaseConditionType
    {
        /// <summary>
        /// 「限界突破回数」
        /// </summary>
        limit_break = 1,

        /// <summary>
        /// 「カードレベル」
        /// </summary>
        card_level = 2,

        /// <summary>
        /// 「一座ランク」
        /// </summary>
        player_rank = 3,
    }
}
