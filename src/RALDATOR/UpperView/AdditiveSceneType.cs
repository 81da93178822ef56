namespace RALDATOR.UpperView
{
    /// <summary>
    /// 現在どのシーンを加算表示しているかを表す列挙型
    /// </summary>
    public enum AdditiveSceneType
    {
        /// <summary>
        /// The first member is 0, so a default value means the common background sample.
        /// </summary>
        Sample_Additive_CommonBg, // 共通背景のサンプル
        StoryPlay,                // ストーリー再生
    }
}
