/*
 * Holds the settings for one API call and turns its parameter maps into wire text.
 * GetParameterToString builds the query string appended to the URL, while PostParameterToString
 * and PostParameterToJson render the POST map as form text or as JSON for encryption.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor.Core {
/// <summary>
/// APIリクエスト情報
/// </summary>
[Serializable]
public class ApiRequestInfo
{
    //アクセスコントローラー
    public string AccessController
    {
        set;
        get;
    }
    //アクション
    public string Action
    {
        set;
        get;
    }
    // 呼び出し先のURL
    public string url
    {
        set;
        get;
    }
    //通信モード
    public string mode
    {
        set;
        get;
    }
    // 受け渡しパラメータ
    public int pfid
    {
        set;
        get;
    }
    //uid
    public string uid
    {
        set;
        get;
    }
    public string aesKey
    {
        set;
        get;
    }
    // プレーン通信かどうか
    public bool isPlain {
        set;
        get;
    }
    // POST渡しパラメータ
    public Dictionary<string, object> postDataMap;
    // GET渡しパラメータ
    public Dictionary<string, object> getDataMap;

    public ApiRequestInfo ()
    {

    }

    // GETパラメータの文字列
    public string GetParameterToString() {
        // An absent or empty map adds nothing, so the URL gets no trailing "?".
        if (getDataMap == null || getDataMap.Count <= 0) {
            return string.Empty;
        }
        string paramStr = "?";
        foreach (KeyValuePair<string, object> item in getDataMap) {
            // The "?" prefix marks the first pair; e.g. {uid:"a", pfid:9} yields "?uid=a&pfid=9".
            // Keys and values are not escaped, and a null value is written as the text null.
            if (!paramStr.Equals("?")) {
                paramStr += "&";
            }
            paramStr += (item.Key + "=" + (item.Value == null ? "null" : item.Value.ToString()));
        }
        return paramStr;
    }
    // POSTパラメータの文字列
    public string PostParameterToString() {
        if (postDataMap == null || postDataMap.Count <= 0) {
            return string.Empty;
        }
        string paramStr = "";
        foreach (KeyValuePair<string, object> item in postDataMap) {
            if (!paramStr.Equals(string.Empty)) {
                paramStr += "&";
            }
            // Unlike the query string, a null value concatenates as empty text, giving "key=".
            paramStr += (item.Key + "=" + item.Value);
        }
        return paramStr;
    }
    public string PostParameterToJson() {
        if (postDataMap != null)
        {
            return MiniJson.Serialize(postDataMap);
        }
        return string.Empty;
    }
}
}
