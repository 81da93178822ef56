/*
 * Opens the web view popup from a prefab path and builds full server URLs from relative paths by
 * appending account and client parameters. URLs that start with "http" are loaded as given; any
 * other URL goes through _CreateUrl. The most recently opened popup is kept in a static field,
 * which the show action reads to make the web view visible.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SolteDor;
using RALDATOR.UpperView;

namespace Quaritro
{
    /// <summary>Webviewの管理クラス
    /// </summary>
    public class WebviewPopupManager : MonoBehaviour
    {
        /// <summary>Webviewポップアップ
        /// </summary>
        const string WEBVIEW_POPUP_PREFAB_PATH = "Popup/WebviewPopup";
        /// <summary>
        /// Overwritten by each Show call, so it always refers to the latest popup.
        /// </summary>
        static WebViewPopup popup;

        /// <summary>webviewポップアップ表示
        /// <param name="url">サーバ上のwebviewで開くページのURL</param>
        /// <param name="title">ポップアップのタイトル</param>
        /// <param name="isFrame">poupup共通の飾りを付ける場合はtrue,付けない場合はfalse</param>
        /// </summary>
        /// <returns>webviewポップアップクラスを返す</returns>
        public static WebViewPopup Show(string url, string title = null, bool isFrame = true, System.Action onCloseCallback = null)
        {
            // ウェブビュー起動
            popup = UpperViewManager.CreateAndShow<WebViewPopup>(
                WEBVIEW_POPUP_PREFAB_PATH,
                UpperViewMode.Popup,
                UpperViewLayer.Alert,
                () =>
                {
                    // Makes the web view visible once the popup's show action runs.
                    popup.Show();
                },
                true);
            // An index of 0 means the URL starts with "http", which also covers "https".
            if (url.IndexOf("http") == 0)
            {
                popup.Init(url, null, title, isFrame, onCloseCallback: onCloseCallback);
            }
            else
            {
                popup.Init(_CreateUrl(url), null, title, isFrame, onCloseCallback: onCloseCallback);
            }


            return popup;
        }

        /// <summary>
        /// Builds the URL from the caller's parameters first; since the result starts with "http",
        /// the other overload loads it as it is.
        /// </summary>
        public static WebViewPopup Show(string url, Dictionary<string, string> parameter, string title = null, bool isFrame = true, System.Action onCloseCallback = null)
        {
            return Show(_CreateUrl(url, parameter), title, isFrame, onCloseCallback);
        }

        private static string _CreateUrl(string baseUrl, Dictionary<string, string> parameter = null)
        {
            // The caller's dictionary is changed in place, and the fixed keys below overwrite any
            // caller keys with the same names.
            Dictionary<string, string> param = parameter ?? new Dictionary<string, string>();

            param["uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            param["install_token"] = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
            param["platform_id"] = 9.ToString();
            param["appli_version"] = VCPlugin.GetAppliVersion(false);
            param["retry_count"] = "0";

            // Values are joined without URL encoding; for example, a=1 plus the fixed keys gives
            // "?a=1&uid=...&retry_count=0".
            StringBuilder paramString = new StringBuilder("?");

            foreach (var item in param)
            {
                paramString.Append(item.Key + "=" + item.Value + "&");
            }
            var p = paramString.ToString();
            // Drops the trailing '&' left by the loop; the fixed keys mean the string is never
            // just "?".
            p = p.Substring(0, p.Length - 1);

            // baseUrl is placed directly after the fixed server prefix, with no separator added.
            return "https://game.example/v1" + baseUrl + p;
        }
    }
}
