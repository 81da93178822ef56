/*
 * Holds the outcome of one API call: the URL, the raw or unwrapped data text, a success flag, and
 * the shared error record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor.Core
{
    /// <summary>
    /// API応答情報の基礎
    /// </summary>
    [Serializable]
    public class ApiResponseInfo
    {
        // 呼び出し先のURL
        public string url
        {
            set;
            get;
        }
        // 返却パラメータ
        public string data;
        // 結果
        public bool result
        {
            set;
            get;
        }
        // APIエラー情報
        public ApiErrorInfo errorInfo;

        public ApiResponseInfo()
        {

        }
    }

/// <summary>
/// API応答情報（Json解析済み）の基礎
/// </summary>
public class ApiParseResponseInfo<T>: ApiResponseInfo where T : Dictionary<string, object>
{
    /// <summary>
    /// Hides the base string data with a parsed dictionary; code holding the base type still sees
    /// the string field.
    /// </summary>
    public new T data;
}
}
