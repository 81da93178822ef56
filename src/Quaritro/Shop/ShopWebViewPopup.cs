/*
 * Popup that hosts a web view under a title taken from external text. Its close button hides the
 * web view and then the popup itself.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System.Collections;
using Quaritro.Common;
using RALDATOR.UI;

namespace Quaritro.Shop
{
    public class ShopWebViewPopup : PopupBase
    {
        [SerializeField] private Text _titleLabel;
        [SerializeField] private Button _closeButton;
        [SerializeField] private WebViewController _webView;
        /// <summary>
        /// Exposes the web view so callers can drive it after the popup is shown.
        /// </summary>
        public WebViewController webViewController => _webView;

        private void Awake()
        {
            StartCoroutine(_Awake());
        }

        private IEnumerator _Awake()
        {
            _closeButton.onClick.AddListener(() =>
            {
                // The web view is hidden before the popup hides itself.
                _webView.Hide();
                HideSelf();
            });
            _titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("legal_terms_popup_title");
            yield break;
        }
    }
}
