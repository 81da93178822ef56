/*
 * Popup shown during maintenance. It shows the given message, opens the official account page in
 * the browser from a button, and ignores the back key. When the app resumes from the background,
 * it runs the retry action given to SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System;

namespace Quaritro
{
    public class MaintenancePopup : PopupBase
    {
        #region Field

        /// <summary>
        /// Twitter公式Button
        /// </summary>
        [SerializeField]
        Button _twitterButton;

        [SerializeField]
        Text _termLabel;

        Action _onRetry;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            // Registered once in Awake, so the button works even before SetData is called.
            _twitterButton.onClick.AddListener(() =>
            {
                Application.OpenURL("https://mobile.twitter.com/sample_game_official");
            });
        }
        #endregion

        #region Class Method
        public void SetData(string errorMessage, Action onRetry)
        {
            this._termLabel.text = errorMessage;
            this._onRetry = onRetry;
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns; only the return triggers a retry.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                return;
            }
            // Before SetData has supplied a retry action, resuming does nothing.
            if (_onRetry == null)
            {
                return;
            }
            _onRetry();
        }
        #endregion

        #region Override
        /// <summary>
        /// 戻るキー、戻り操作に反応しない
        /// </summary>
        public override void OnClickBackKey()
        {
        }
        #endregion
    }
}
