namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// カードパーツ画像のタイプ
    /// </summary>
    public enum CardPartsImageType
    {
        /// <summary>カード 枠</summary>
        frame,

        /// <summary>カード アイコン</summary>
        icon,

        /// <summary>カードキャラ名</summary>
        chara_name,

        /// <summary>覚醒マーク</summary>
        awake_mark,

        /// <summary>カード特化アイコン</summary>
        specify_icon,

        /// <summary>枠付きサムネイルカード</summary>
        frame_thumb_square,

        /// <summary>縦長枠付きサムネイルカード</summary>
        frame_thumb_portrait,

        /// <summary>レアリティマーク</summary>
        rarity_mark
    }
}
