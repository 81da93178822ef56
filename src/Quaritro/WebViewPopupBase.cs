/*
 * Base popup that owns one native web view, created on first use and reused afterwards. It sends
 * page messages through UrlSchemeController and closes itself when a message results in a scene
 * transition. Subclasses call CreateObject before LoadUrl; LoadUrl and SetWebviewVisibility do
 * nothing until the web view exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro
{
    /// <summary>WEBページポップアップの基底クラス
    /// </summary>
    public class WebViewPopupBase : PopupBase
    {
        /// <summary>Webview
        /// </summary>
        protected WebViewObject _webview;

        /// <summary>
        /// Run after the popup is destroyed, whether it was closed by a scene link or by a
        /// subclass's own close path.
        /// </summary>
        protected System.Action _onCloseCallback;

        /// <summary>webview外部(XMLから利用する場合)から閉じて、HideAndDestroySelfを遅らせるようにコールバックを作成しデストロイする
        /// </summary>
        public void DestroyWebviewPopup(System.Action callback)
        {
            // The native view is hidden first; the callback runs only inside HideAndDestroySelf's
            // completion action, and only if it is not null.
            SetWebviewVisibility(false);

            HideAndDestroySelf(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>Webview生成
        /// </summary>
        protected void CreateObject(Action<string> callback)
        {
            // A second call with an existing web view does nothing, so the callback passed then is
            // ignored.
            if (_webview == null)
            {
                _webview = SolteDor.VCWebViewUtility.CreateObject(callback);
                _webview.Init((message) =>
                {
                    // Every page message is handed to the URL scheme handler; only the scene link
                    // type closes this popup.
                    UrlSchemeController.ActionUrlScheme(message, linkType =>
                    {
                        switch (linkType)
                        {
                            case UrlSchemeController.LinkType.scene:
                                // _onCloseCallback is read when the message arrives, so it
                                // reflects the latest value a subclass assigned.
                                DestroyWebviewPopup(_onCloseCallback);
                                break;
                        }
                    });
                },
                true,
                string.Empty,
                (err) => { },
                (ld) => { },
                false);

                SolteDor.VCWebViewUtility.VCSetViewSize(_webview, 16, 9, 512f, 950f, 16);  //ポップアップの場合、外枠に16pxのかぶりがあるため16:9で不足となる
            }
        }

        /// <summary>url読み込み
        /// </summary>
        public void LoadUrl(string url)
        {
            if (_webview == null)
            {
                return;
            }

            // Logs each URL before loading it.
            Debug.Log("Load webview => " + url);
            _webview.LoadURL(url);
        }

        /// <summary>Webviewの表示・非表示を切り替える
        /// </summary>
        public void SetWebviewVisibility(bool visibility)
        {
            if (_webview == null)
            {
                return;
            }

            _webview.SetVisibility(visibility);
        }
    }
}
