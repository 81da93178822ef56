using UnityEngine;

namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// Used as a view that shows download progress.
    /// </summary>
    public interface ILoadingResourceView
    {
        /// <summary>
        /// ゲームオブジェクト
        /// </summary>
        /// <value>The game object.</value>
        GameObject gameObject { get; }

        /// <summary>
        /// 進捗の更新
        /// </summary>
        /// <param name="downloadedCount">ダウンロードした件数</param>
        /// <param name="totalCount">ダウンロード対象とした件数</param>
        /// <param name="progress">進捗（0.0 ~ 1.0）</param>
        void UpdateProgress(int downloadedCount, int totalCount, float progress);
    }
}
