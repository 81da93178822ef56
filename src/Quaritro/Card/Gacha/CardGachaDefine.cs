namespace Quaritro.Card.Gacha
{
    /// <summary>
    /// No explicit values are set, so members are numbered 0 to 4 in declaration order. Reordering
    /// or inserting a member changes the numbers of the ones after it.
    /// </summary>
    public enum GachaSeries
    {
        /// <summary>
        /// イベントガチャ
        /// </summary>
        events,

        /// <summary>
        /// (なし)
        /// </summary>
        gem,

        /// <summary>
        /// 誕生日ガチャ
        /// </summary>
        birthday,

        /// <summary>
        /// ポイントガチャ
        /// </summary>
        point,

        /// <summary>
        /// 初回ガチャ
        /// </summary>
        beginner,
    }

    /// <summary>
    /// ガチャで消費する通貨種別
    /// </summary>
    public enum GachaCostType
    {
        /// <summary>
        /// 月フクロウ
        /// </summary>
        gem,

        /// <summary>
        /// 月華石
        /// </summary>
        ticket,

        /// <summary>
        /// 誕生日ポイント
        /// </summary>
        point,

        /// <summary>
        /// 課金
        /// </summary>
        pay,
    }
}
