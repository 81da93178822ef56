/*
 * Concrete web page popup. It sets up the frame and title, creates and loads the web view, and
 * wires both the close button and the back key to the same destroy path, which runs the stored
 * close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Quaritro
{
    /// <summary>WEBページポップアップ
    /// </summary>
    public class WebViewPopup : WebViewPopupBase
    {      
        /// <summary>フレーム
        /// </summary>
        [SerializeField]
        private GameObject _frame;

        [Header("Button")]
        /// <summary>閉じるボタン
        /// </summary>
        [SerializeField]
        private Button _closeButton;

        [Header("Text")]
        /// <summary>タイトル部分の親
        /// </summary>
        [SerializeField]
        private GameObject _title;

        /// <summary>タイトルテキスト
        /// </summary>
        [SerializeField]
        private Text _titleCaption;

        public void Init(string url, Action<string> callback = null, string title = null, bool isFrame = true, Action onCloseCallback = null)
        {
            // The decorative frame is shown or hidden on every Init.
            _frame.SetActive(isFrame);
            // A null title leaves the caption text unchanged.
            if (title != null)
            {
                _titleCaption.text = title;
            }

            CreateObject(callback);
            LoadUrl(url);

            // Assigned after loading starts; both the close button and scene links read this field
            // when they fire.
            _onCloseCallback = onCloseCallback;

            // Listeners are cleared first, so calling Init again does not stack close handlers.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                DestroyWebviewPopup(_onCloseCallback);
            });
        }

        public void Show()
        {
            SetWebviewVisibility(true);
        }

        /// <summary>
        /// The back key behaves exactly like pressing the close button.
        /// </summary>
        public override void OnClickBackKey()
        {
            _closeButton.onClick.Invoke();
        }
    }
}
