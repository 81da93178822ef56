/*
 * Shows download progress through three widgets. A count text and a total gauge change only when
 * the counts change, and a per-file gauge is refreshed on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace CyviRen.Sample12
{
	public class LoadingResourceView : MonoBehaviour, ILoadingResourceView
	{
		#region Inspector Propaties

		[SerializeField]
		private SlicedGauge _oneFileProgressGauge;

		[SerializeField]
		private SlicedGauge _totalProgressGauge;

		[SerializeField]
		private Text _loadCountText;

		#endregion

		/// <summary>
		/// Starting at -1 makes the first call with any other counts refresh the text and the total
		/// gauge.
		/// </summary>
		private int _downloadedCount = -1;
		private int _totalCount = -1;

		GameObject ILoadingResourceView.gameObject
		{
			get
			{
				return gameObject;
			}
		}

		public void UpdateProgress(int downloadedCount, int totalCount, float progress)
		{
			// 読み込み数の変更
			if (downloadedCount != _downloadedCount || totalCount != _totalCount)
			{
				_downloadedCount = downloadedCount;
				_totalCount = totalCount;

				_loadCountText.text = string.Format("{0}/{1}", downloadedCount, totalCount);

				// 合計数の進捗ゲージ
				if (totalCount > 0 && downloadedCount > 0)
				{
					// Example: 3 of 10 sets 0.3. Zero counts snap the gauge to 0 instead, which
					// also avoids dividing by zero.
					_totalProgressGauge.SetValue((float)downloadedCount / totalCount);
				}
				else
				{
					_totalProgressGauge.SetValueImmediate(0);
				}
			}

			// ファイル単位の進捗ゲージ
			if (progress > 0)
			{
				_oneFileProgressGauge.SetValue(progress);
			}
			else
			{
				_oneFileProgressGauge.SetValueImmediate(0);
			}
		}
	}
}
