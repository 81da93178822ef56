namespace Quaritro.Story
{
    /// <summary>
    /// ストーリー一覧画面に該当DataReposへのアクセスを
    /// </summary>
    public interface IStorySeries
    {

        #region Method

        // 新着件数
        int badge_count { get; set; }

        // シリーズID
        int SeriesId { get; }

        // 該当シリーズが有効かどうか
        bool release_flag { get; }

        #endregion Method
    }
}
