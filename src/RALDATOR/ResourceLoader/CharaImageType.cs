namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// キャラ画像のタイプ
    /// </summary>
    public enum CharaImageType
    {
        /// <summary>スクエア サムネイル</summary>
        thumb_square,

        /// <summary>横長 サムネイル</summary>
        thumb_rectangle
    }
}
