namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// カード画像のタイプ
    /// </summary>
    public enum CardImageType
    {
        /// <summary>スクエア サムネイル</summary>
        thumb_square,

        /// <summary>横長 サムネイル</summary>
        thumb_rectangle
    }
}
