namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// カードフル画像タイプ
    /// </summary>
    public enum CardFullImageType
    {
        /// <summary>全身</summary>
        full_length,

        /// <summary>カード</summary>
        card,

        /// <summary>枠なしカード</summary>
        card_no_frame
    }
}
