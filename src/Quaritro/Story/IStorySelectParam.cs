namespace Quaritro.Story
{
    /// <summary>
    /// ストーリー選択画面のパラメータ
    /// </summary>
    public interface IStorySelectParam
    {
        /// <summary>
        /// 現在のストーリー分類の取得
        /// </summary>
        StoryPartCategory GetCurrentStoryPart();
    }
}
