/*
 * Enabled by Activate, this tracks when the app goes to the background. Repeated pause or resume
 * events are ignored, so the custom URL scheme coroutine starts once per background and resume
 * cycle.
 */
using UnityEngine;

namespace Quaritro
{
    public class OnApplicationPauseManager : SingletonBehaviour<OnApplicationPauseManager>
    {
        private bool _isSuspended = false;

        /// <summary>
        /// アプリのバックグラウンド/復帰時の処理を有効にする (Instance で常駐オブジェクトが作られる)
        /// </summary>
        public void Activate()
        {
            enabled = true;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (_isSuspended) return;

                _isSuspended = true;
                return;
            }

            if (!_isSuspended) return;

            _isSuspended = false;

            StartCoroutine(new CustomUrlSchemeManager().ExecuteCustomUrlSchemeProcessIfNeeded());
        }
    }
}
