/*
 * Popup with a close button and two buttons that open external pages in the system browser through
 * Application.OpenURL.
 */
namespace Quaritro.Menu
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.UpperView;

    public class RelatedSitesPopupController : PopupBase
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _oficialPageButton;

        [SerializeField]
        private Button _twitterButton;

        private static readonly string OFICIAL_PAGE_URL = "https://products.example/game/";

        public void Initialize(Action closeCallback_ = null)
        {
            // All listeners are added here, so Initialize must be called after the popup is
            // created. Close destroys the popup first and then runs the optional callback.
            this._closeButton.onClick.AddListener(() =>
            {
                UpperViewManager.HideAndDestroy(this.gameObject);
                if (closeCallback_ != null)
                {
                    closeCallback_();
                }
            });

            this._oficialPageButton.onClick.AddListener(() =>
            {
                Application.OpenURL(OFICIAL_PAGE_URL);
            });

            this._twitterButton.onClick.AddListener(() =>
            {
                Application.OpenURL("https://mobile.twitter.com/official_account");
            });
        }

        public override void OnClickBackKey()
        {
            // The back key reuses the close button's handler, so it also destroys the popup and
            // runs the callback.
            base.OnClickBackKey();

            if (this._closeButton != null)
            {
                this._closeButton.onClick.Invoke();
            }
        }
    }
}
