namespace Quaritro.Album.Voice
{
    /// <summary>
    /// ボイス解放条件
    /// </summary>
    public enum VoiceConditionType
    {
        /// <summary>
        /// 通常ボイス
        /// </summary>
        Default = 0,

        /// <summary>
        /// 親愛度
        /// </summary>
        intimacy,

        /// <summary>
        /// 衣装
        /// </summary>
        costume,

        /// <summary>
        /// 何かと交換
        /// </summary>
        exchange,
        
        /// <summary>
        /// 条件なし
        /// </summary>
        none,
    }
}
