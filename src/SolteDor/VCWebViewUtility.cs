/*
 * Keeps one shared WebViewObject and sizes it through margins. CreateObject builds the GameObject
 * and calls Init only on first use; later calls return the same instance and ignore their
 * callback. VCSetMargines and VCSetViewSize are extension methods that turn the screen size and a
 * target aspect ratio into pixel margins passed to SetMargins. VCSetViewSize additionally scales a
 * view size given in a 1280x720 reference layout.
 */
using System;
using UnityEngine;

namespace SolteDor
{
    /// <summary>
    /// Unityの提供する3rdPartyUIの「WebViewObject」の代替コンポーネントを使用するためのUtility
    /// </summary>
    public static class VCWebViewUtility
    {
        private static WebViewObject webviewObject;

        /// <summary>
        /// webviewObjectの作成
        /// </summary>
        public static WebViewObject CreateObject(Action<string> callback = null)
        {
            if (webviewObject == null)
            {
                // The GameObject name carries Time.time at creation.
                webviewObject = new GameObject("VCWebViewObject_" + Time.time).AddComponent<WebViewObject>();
                webviewObject.Init(callback);
            }

            return webviewObject;
        }


        /// <summary>
        /// [Deprecated]設定していたような形ならこれを使用してください。
        /// </summary>
        [System.Obsolete("マージン設定ではなく、VCSetViewSizeにて表示サイズ設定をお勧めします.")]
        public static void VCSetMargines(this WebViewObject obj, int aspectRatio_W = 16, int aspectRatio_H = 9, float topMargin = 0.081f, float bottomMargin = 0.17f, float widthMargin = 0.0765f)
        {
            // 画面の縦の長さ
            float screenHeight = Screen.height;

            // 縦の水平さを合わせた全体の幅、16:9を基準Vの縦の長さ？
            float fullWidth = (Screen.height / aspectRatio_H * aspectRatio_W);
            // 横の長さから全体の幅をひく
            float lowerWidht = (Screen.width - fullWidth) / 2;

            // ビューの上下幅のマージン
            float viewTopMargin = screenHeight * topMargin;
            // Screen.height / aspectRatio_H divides two ints, so fullWidth is truncated before the
            // multiply: a height of 1000 at 9 gives 111 × 16 = 1776.
            float viewBottomMargin = screenHeight * bottomMargin;


            // ビューの横幅のマージン
            float viewWidthMargin = (fullWidth * widthMargin + lowerWidht);
            // Example at 2400x1080 with the defaults: fullWidth = 120 × 16 = 1920 and lowerWidht =
            // 240. Side margins are 1920 × 0.0765 + 240 = 386.88, cast to 386. The top margin is
            // 87 and the bottom margin is 183.
            obj.SetMargins((int)viewWidthMargin, (int)viewTopMargin, (int)viewWidthMargin, (int)viewBottomMargin);
        }


        /// <summary>
        /// WebViewのサイズを調整する
        /// </summary>
        public static void VCSetViewSize(this WebViewObject obj, int aspectRatio_W = 16, int aspectRatio_H = 9, float viewHeight = 512, float viewWidth = 950f, float alignTop = 16)
        {

            // 画面全体の縦の長さ
            float deviceSizeHeightLen = Screen.height; //<- デバイス毎の高さ
            float deviceSizeWidthLen = Screen.width; //<- デバイス毎の幅

            // アスペクト比
            float targetViewRatioH = aspectRatio_H;
            float targetViewRatioW = aspectRatio_W;
            float maxSizeHeight = 0f;
            float maxSizeWidth = 0f;
            float ratio = 0f;
            float b_ratio = 0f;
            bool isPortrait = false;
            // Width below height counts as portrait; a square screen takes the landscape branch.
            // In landscape, maxSizeHeight holds the long side (width) and maxSizeWidth the short
            // side (height).
            if (deviceSizeWidthLen < deviceSizeHeightLen)
            {
                ratio = deviceSizeWidthLen / deviceSizeHeightLen;
                b_ratio = targetViewRatioW / targetViewRatioH;
                maxSizeHeight = deviceSizeHeightLen;
                maxSizeWidth = deviceSizeWidthLen;
                isPortrait = true;
            }
            else
            {
                ratio = deviceSizeHeightLen / deviceSizeWidthLen;
                b_ratio = targetViewRatioH / targetViewRatioW;
                maxSizeHeight = deviceSizeWidthLen;
                maxSizeWidth = deviceSizeHeightLen;
            }

            float targetViewWidth = 0f;
            float targetViewHeight = 0f;
            float maxRealSizeHeight = 0f;
            float maxRealSizeWidth = 0f;

            if (isPortrait)
            {
                // ratio is always below 1 in portrait, so with the default 16:9 (b_ratio 1.78)
                // this branch is always taken. It builds a 16:9 box as wide as the screen and
                // width × 9 / 16 high.
                if (ratio <= b_ratio)
                {
                    targetViewWidth = (maxSizeWidth / targetViewRatioW) * targetViewRatioH;
                    maxRealSizeHeight = targetViewWidth;
                    maxRealSizeWidth = maxSizeWidth;
                }
                else
                {
                    targetViewWidth = (maxSizeHeight / targetViewRatioH) * targetViewRatioW;
                    maxRealSizeHeight = maxSizeHeight;
                    maxRealSizeWidth = targetViewWidth;
                }
            }
            else
            {
                // The landscape branch fits a 16:9 box inside the screen. At 2400x1080, ratio 0.45
                // ≤ 0.5625, so the box keeps the full height 1080 and is 1080 / 9 × 16 = 1920
                // wide. At 1024x768, ratio 0.75 > 0.5625, so the box keeps the full width 1024 and
                // is 576 high.
                if (ratio <= b_ratio)
                {
                    targetViewHeight = (maxSizeWidth / targetViewRatioH) * targetViewRatioW;
                    maxRealSizeHeight = maxSizeWidth;
                    maxRealSizeWidth = targetViewHeight;
                }
                else
                {
                    targetViewHeight = (maxSizeHeight / targetViewRatioW) * targetViewRatioH;
                    maxRealSizeHeight = targetViewHeight;
                    maxRealSizeWidth = maxSizeHeight;
                }
            }


            // viewHeight, viewWidth and alignTop are given in a 1280x720 reference layout and are
            // scaled to the fitted box.
            float resultH = viewHeight / 720f;
            float resultW = viewWidth / 1280f;

            float realViewHeight = maxRealSizeHeight * resultH;
            float realViewWidth = maxRealSizeWidth * resultW;

            float H_c = (deviceSizeHeightLen - realViewHeight) / 2;
            float W_c = (deviceSizeWidthLen - realViewWidth) / 2;

            float margineH = W_c;

            // alignTop is scaled by the box height and then moves the view up: it is subtracted
            // from the top margin and added to the bottom margin.
            float margineW = alignTop / 720f;
            margineW = margineW * maxRealSizeHeight;

            float margineTop = H_c - margineW;
            float margineBottom = H_c + margineW;

            // Traced at 2400x1080 with the defaults, the view is 768 × 1425. Side margins are
            // (2400 − 1425) / 2 = 487.5, cast to 487. The vertical centre offset is 156 and the
            // shift is 24, giving a top margin of 132 and a bottom margin of 180.
            obj.SetMargins((int)margineH, (int)margineTop, (int)margineH, (int)margineBottom);
        }
    }
}
