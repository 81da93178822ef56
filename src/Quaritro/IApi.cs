using System;
using System.Collections.Generic;

namespace Quaritro
{
    /// <summary>
    /// API情報の抽象インターフェイス
    /// </summary>
    public interface IApi
    {
        /// <summary>
        /// API名
        /// </summary>
        string ApiName { get; }

        /// <summary>
        /// Getリクエストパラメータ
        /// </summary>
        Dictionary<string, object> GetParameter { get; }

        /// <summary>
        /// Postリクエストパラメータ
        /// </summary>
        Dictionary<string, object> PostParameter { get; }

        /// <summary>
        /// ダミーJSONファイル名
        /// </summary>
        string DummyJsonFileName { get; }

        /// <summary>
        /// URL
        /// </summary>
        string Url { get; }

        /// <summary>
        /// リクエストパラメータ付きURL
        /// </summary>
        string UrlWithParams { get; }

        /// <summary>
        /// ロード画面を非表示にするか
        /// </summary>
        bool IsHideLoadingView { get; }

        /// <summary>
        /// エラーを無視してシーン遷移等を行うか
        /// </summary>
        bool IsIgnoreError { get; }

        /// <summary>
        /// サーバと通信し、コールバックを実行します
        /// </summary>
        void Connect<T>(Action<bool, T> callback) where T : BaseDto;

        /// <summary>
        /// リクエストパラメータをセットします
        /// </summary>
        void AddGetParameter<T>(T getParameter);
        /// <summary>
        /// ポストパラメータをセットします
        /// </summary>
        void AddPostParameter<T>(T postParameter);
    }
}
