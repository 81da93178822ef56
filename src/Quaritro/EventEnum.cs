namespace Quaritro
{
    /// <summary>
    /// 付与するものの種別
    /// </summary>
    public enum GiveType
    {
        /// <summary>
        /// 無し
        /// </summary>
        none,

        /// <summary>
        /// 「アイテム」
        /// </summary>
        item,

        /// <summary>
        /// 「カード」
        /// </summary>
        card,

        /// <summary>
        /// 「AP」
        /// </summary>
        ap,

        /// <summary>
        /// 「BP」
        /// </summary>
        bp,

        /// <summary>
        /// 「カード枠拡張」
        /// </summary>
        card_limit,

        /// <summary>
        /// 「インターフェイス」
        /// </summary>
        card_raised,

        /// <summary>
        /// 「背景」
        /// </summary>
        background,

        /// <summary>
        /// 「BGM」
        /// </summary>
        bgm,

        /// <summary>
        /// 「ストーリー」
        /// </summary>
        story,

        /// <summary>
        /// 「栄光」
        /// </summary>
        glory,

        /// <summary>
        /// 「CG」
        /// </summary>
        illust,

        /// <summary>
        /// 「ムービー」
        /// </summary>
        movie,

        /// <summary>
        /// 「抽選箱」
        /// </summary>
        lot_box,

        /// <summary>
        /// 「ボイス」
        /// </summary>
        voice
    }

    /// <summary>
    /// 説明文の種類
    /// </summary>
    public enum DescriptionType
    {
        /// <summary>
        /// 説明なし
        /// </summary>
        None,

        /// <summary>
        /// 「○○まで挑戦可能」
        /// </summary>
        DailyLimitEnd,

        /// <summary>
        /// 「○○日まで挑戦可能」
        /// </summary>
        TermLimitEnd,

        /// <summary>
        /// 「期間中○○回までプレイ可能」
        /// </summary>
        PlayEnd,

        /// <summary>
        /// 個数が表示されるアイテム
        /// </summary>
        ItemCount,
        
        /// <summary>
        /// 告知テキスト
        /// </summary>
        Notice,
    }
}
