namespace RALDATOR.Sound
{
    /// <summary>
    /// システムSEの種類
    /// </summary>
    public enum SystemSEType
    {
        // 暫定で教科書どおりの命名にする
        /// <summary>YESボタン</summary>
        ButtonPositive = 0,

        /// <summary>NOボタン</summary>
        ButtonNegative,

        /// <summary>WEの「決定」ボタン用</summary>
        ButtonDecide,

        /// <summary>WEのタブ切替ボタン用</summary>
        ButtonTab,
    }
}
