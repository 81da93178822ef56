namespace Quaritro
{
    /// <summary>
    /// プレイ場所
    /// </summary>
    public enum PlaceType
    {
        /// <summary>
        /// クエスト
        /// </summary>
        Quest = 0,
        /// <summary>
        /// バトル
        /// </summary>
        Battle = 1,
    }

    /// <summary>
    /// プレイ情報
    /// </summary>
    public enum PrefsKey
    {
        /// <summary>
        /// 未終了のクエスト情報
        /// </summary>
        UnfinishedQuest = 0,
    }
}
