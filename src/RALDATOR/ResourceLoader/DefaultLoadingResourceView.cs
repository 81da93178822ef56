/*
 * Shows loading progress with two gauges and three texts: one gauge for the progress of the
 * current item and one for overall progress across all items. UpdateProgress remembers the last
 * values it drew and rewrites a group of texts only when its values change, but it recomputes the
 * overall gauge on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// ローディング進捗表示 View
    /// </summary>
    public class DefaultLoadingResourceView : MonoBehaviour, ILoadingResourceView, RALDATOR.UpperView.IUpperView
    {
        [ SerializeField ]
        private RALDATOR.UI.SlicedGauge _progressGauge = null;

        [ SerializeField ]
        private Text _loadCountText = null;

        [ SerializeField ]
        private Text _progressText = null;

        [ SerializeField ]
        private Text _fileCountProgressText = null;

        [ SerializeField ]
        private RALDATOR.UI.SlicedGauge _countGauge = null;

        /// <summary>
        /// Explicit interface implementation that hands the interface the component's own
        /// GameObject.
        /// </summary>
        GameObject ILoadingResourceView.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }

        /// <summary>
        /// The -1 sentinels make the first UpdateProgress call redraw both text groups, unless that
        /// call itself passes -1.
        /// </summary>
        private int _downloadedCount = -1;
        private int _totalCount = -1;
        private float _progress = -1;

        public virtual IEnumerator PlayShowAnimation()
        {
            yield break;
        }

        public virtual IEnumerator PlayHideAnimation()
        {
            // Hiding yields for 0.4 seconds before the coroutine finishes.
            yield return new WaitForSeconds( 0.4f );
        }

        public void UpdateProgress( int downloadedCount, int totalCount, float progress )
        {
            if ( progress != _progress )
            {
                _progress = progress;
                _progressGauge.SetValue( progress );
                // The percentage is truncated, not rounded: a progress of 0.456 shows "45%".
                _progressText.text = string.Format( "{0}%", (int)( progress * 100 ) );
            }

            if ( downloadedCount != _downloadedCount || totalCount != _totalCount )
            {
                _downloadedCount = downloadedCount;
                _totalCount = totalCount;
                _loadCountText.text = string.Format( "{0}/{1}", downloadedCount, totalCount );
                // Example: 3 of 8 files gives 3 / 8 * 100 = 37.5, which is shown as "37%".
                _fileCountProgressText.text = string.Format( "{0}%", (int)( (float)downloadedCount / totalCount * 100 ) );
            }

            // The overall gauge adds the current item's fraction to the finished items. With 2
            // done, the current item at 0.5 and 4 in total, it shows (0.5 + 2) / 4 = 0.625. With
            // no total, or with nothing started, it snaps to 0 without animating.
            if ( totalCount > 0 && progress + downloadedCount > 0 )
            {
                _countGauge.SetValue( ( progress + downloadedCount ) / totalCount );
            }
            else
            {
                _countGauge.SetValueImmediate( 0 );
            }
        }
    }
}
