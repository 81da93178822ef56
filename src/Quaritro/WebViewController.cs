using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

namespace Quaritro
{
    /// <summary>
    /// Shows an embedded web page positioned from this transform and forwards messages from the
    /// page to a callback.
    /// </summary>
    public class WebViewController : MonoBehaviour
    {
        [SerializeField]
        private WebViewObject WebView;
        [SerializeField]
        private bool IsTransparent;
        public string Url;
        public int Width;
        public int Height;
        private Action<IDictionary<string, object>> Callback;

        /// <summary>
        /// Webビューを表示する
        /// </summary>
        public void Show(Action<IDictionary<string, object>> callback = null)
        {
            Callback = callback;
            // Appends the stored UID as dlap_uid; Url must have no query string of its own or the
            // result gets two question marks.
            var url = Url + "?dlap_uid=" + VCPermanentData.GetData(VCPermanentData.KEY.UID);
            var margins = CalcMargins();
            // Init is called on every Show, before margins and load, so the message handler is
            // bound first.
            WebView.Init(new Action<string>(OnReceiveMessage), IsTransparent, string.Empty, null, null, false);
            WebView.SetMargins((int)margins.x, (int)margins.y, (int)margins.z, (int)margins.w);
            WebView.LoadURL(url);
            WebView.SetVisibility(true);
        }

        public void Hide()
        {
            WebView.SetVisibility(false);
        }

        /// <summary>
        /// 画面上の位置とサイズからWebビューの余白(左, 上, 右, 下)を計算する
        /// </summary>
        private Vector4 CalcMargins()
        {
            // Integer screen sizes would truncate the aspect ratio, so the plugin's return types
            // matter here.
            float aspect = VCPlugin.GetScreenWidth(false) / VCPlugin.GetScreenHeight(false);
            // 1.7777778 is 16:9; wider screens fix the height at 720 units, narrower ones fix the
            // width at 1280.
            bool isWide = aspect >= 1.7777778f;
            float screenHalfHeight = isWide ? 360f : 640f / aspect;
            float screenHalfWidth = !isWide ? 640f : 360f * aspect;
            float viewHalfHeight = Height / 2f;
            float viewHalfWidth = Width / 2f;
            // Converts layout units to pixels; a 1440-pixel-high wide screen gives 1440 / 720 = 2.
            float scale = isWide
                ? VCPlugin.GetScreenHeight(false) / (screenHalfHeight * 2f)
                : VCPlugin.GetScreenWidth(false) / (screenHalfWidth * 2f);
            // localPosition is taken as an offset from screen center, so the object must sit
            // directly under a centered root.
            float top = (screenHalfHeight - transform.localPosition.y - viewHalfHeight) * scale;
            float bottom = (screenHalfHeight + transform.localPosition.y - viewHalfHeight) * scale;
            float left = (screenHalfWidth + transform.localPosition.x - viewHalfWidth) * scale;
            float right = (screenHalfWidth - transform.localPosition.x - viewHalfWidth) * scale;
            return new Vector4(left, top, right, bottom);
        }

        private void OnReceiveMessage(string queryString)
        {
            // Messages are parsed as query strings; without a callback they are dropped.
            var parameters = StringUtil.QueryToDictionary(queryString);
            if (Callback != null)
            {
                Callback.Invoke(parameters);
            }
        }
    }
}
