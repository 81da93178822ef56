/*
 * Runs one API request as a step-driven enumerator; no thread is started, and it advances only
 * when the caller calls MoveNext. StartThread stores the request and the retry/close actions.
 * ApiThread builds the URL, fills parameters, optionally AES-encrypts the POST body, pumps
 * VHttp.ExecAPI and decrypts the reply, then records a response and a final connectStatus. Each
 * instance serves one request only, since connectStatus leaves None when work begins and never
 * returns to it. The same ApiErrorInfo object is handed on inside every response it builds.
 */
using System;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;
using System.Text.RegularExpressions;

namespace SolteDor.Core {
public class VCHttpWebRequestSubThreadCtrl
{
	//======================================================================//
	// Param
	//======================================================================//
	private ApiRequestInfo apiRequestInfo;
	private ApiResponseInfo apiResponseInfo;
	/// <summary>
	/// One record per instance: retry and close actions, codes and exceptions all land here, and it
	/// is attached to whatever response is built.
	/// </summary>
	private ApiErrorInfo errorInfo = new ApiErrorInfo();
    private bool enableCrypt;

	//======================================================================//
	// MISC
	//======================================================================//
	private Regex regex = new Regex(@"\{(.*)\}");

	//======================================================================//
	// Method
	//======================================================================//
	public VCHttpWebRequestSubThreadCtrl(bool enableCrypt) {
        this.enableCrypt = enableCrypt;
		connectStatus = VCHttpWebRequest.ConnectStatus.None;
	}
	// 連携状態読み取り変数
    public VCHttpWebRequest.ConnectStatus connectStatus {
        get;
        private set;
    }
	// 共通処理
	public IEnumerator StartThread(ApiRequestInfo apiRequestInfo, Action onRetry, Action onClose) {
        // Guards against reuse: after one run the status is Progress or a final value, so a second
        // call logs and ends without work.
        if (connectStatus != VCHttpWebRequest.ConnectStatus.None)
        {
            Debug.LogError("【SOLTEDOR】VCHttpWebRequest has already connected...");
            yield break;
        }
		this.apiRequestInfo = apiRequestInfo;
		errorInfo.OnRetry = onRetry;
		errorInfo.OnClose = onClose;
		IEnumerator thread = ApiThread();
		// Yields null once per inner step rather than forwarding the inner values, so each step
		// takes one frame when run as a Unity coroutine.
		while (thread.MoveNext())
		{
			yield return null;
		}
	}
	// APIスレッド
	private IEnumerator ApiThread() {
		BeginApiThread();
        Encoding encoder = Encoding.UTF8;
        VHttp m_VHttp = null;
        string url = string.Empty;

        // Normal calls join the configured endpoint with the relative path and query; plain calls
        // treat url as the full base and only append the query.
        if (!apiRequestInfo.isPlain)
        {
            // パスの整形
            string checkUrl = apiRequestInfo.url + apiRequestInfo.GetParameterToString();
            // URL の最後に / が無ければ付加する
            if (VCConfig.API_ENDPOINT.EndsWith("/") && checkUrl.StartsWith("/"))
            {
                url = VCConfig.API_ENDPOINT + checkUrl.Substring(1);
            }
            else if (VCConfig.API_ENDPOINT.EndsWith("/") || checkUrl.StartsWith("/"))
            {
                url = VCConfig.API_ENDPOINT + checkUrl;
            }
            else
            {
                url = VCConfig.API_ENDPOINT + "/" + checkUrl;
            }
        }
        else
        {
            // パスの整形
            string checkUrl = apiRequestInfo.GetParameterToString();
            // URL の最後に / が無ければ付加する
            if (apiRequestInfo.url.EndsWith("/") && checkUrl.StartsWith("/"))
            {
                url = apiRequestInfo.url + checkUrl.Substring(1);
            }
            else if (apiRequestInfo.url.EndsWith("/") || checkUrl.StartsWith("/"))
            {
                url = apiRequestInfo.url + checkUrl;
            }
            else
            {
                url = apiRequestInfo.url + "/" + checkUrl;
            }
        }

        Debug.Log("【SOLTEDOR】URL : " + url);
        m_VHttp = new VHttp(url);
		m_VHttp.SetTimeout(VCConfig.SET_TIME_OUT);
        if (apiRequestInfo.postDataMap != null)
        {
            Debug.Log("【SOLTEDOR】SendParams : " + string.Join(",", new List<string>(apiRequestInfo.postDataMap.Keys).ToArray()));
            string iv = string.Empty;
            // Without encryption, and for plain calls, each POST entry is sent as its own field,
            // with null written as "null".
            if (!enableCrypt)
            {
                foreach (KeyValuePair<string, object> param in apiRequestInfo.postDataMap)
                {
                    m_VHttp.SetParam(param.Key, param.Value == null ? "null" : param.Value.ToString());
                }
            }
            else if (!apiRequestInfo.isPlain)
            {
                // Encrypted mode sends the whole POST map as JSON in one field named param,
                // prefixed by the 16-character IV text so the receiver can decrypt it.
                string encypt = string.Empty;
                // An empty aesKey falls back to Crypt's built-in key; otherwise the key string's
                // UTF-8 bytes are used.
                if (string.IsNullOrEmpty(apiRequestInfo.aesKey))
                {
                    encypt = Crypt.EncryptAESBase64(apiRequestInfo.PostParameterToJson(), Crypt.IV(out iv));
                }
                else
                {
                    encypt = Crypt.EncryptAESBase64(apiRequestInfo.PostParameterToJson(), Crypt.IV(out iv), encoder.GetBytes(apiRequestInfo.aesKey));
                }
                m_VHttp.SetParam("param", iv + encypt);
                //共通パラメータもここで登録しておく
                Dictionary<string,object> commonParams = new Dictionary<string, object>();
                commonParams = VCHttpWebRequest.AddCommonPostParam(commonParams);
                foreach(KeyValuePair<string, object> param in commonParams)
                {
                    m_VHttp.SetParam(param.Key, param.Value == null ? "null" : param.Value.ToString());
                }
            }
            else
            {
                foreach (KeyValuePair<string, object> param in apiRequestInfo.postDataMap)
                {
                    m_VHttp.SetParam(param.Key, param.Value == null ? "null" : param.Value.ToString());
                }
            }
        }

		// Pumps the HTTP transfer step by step; code and text are read only after it has finished.
		IEnumerator exec = m_VHttp.ExecAPI();
		while (exec.MoveNext())
		{
			yield return null;
		}

		// 応答を取得
		string response = m_VHttp.text;
		// Only a success code leads to decryption and parsing; any other code is classified by
		// VhttpErrorCheck.
		if (m_VHttp.code == VHttp.VHTTP_CODE_SUCCESS) {
            // AES256でバイナリ化しているため応答データのデコードを行う
            if (enableCrypt && !apiRequestInfo.isPlain)
            {
                try
                {
                // The reply mirrors the request: 16 IV characters, then Base64 ciphertext. A reply
                // shorter than 16 characters, or with bad Base64 or padding, throws and lands in
                // the catch.
                string decryptIV = response.Substring(0, 16);
                if (string.IsNullOrEmpty(apiRequestInfo.aesKey))
                {
                    response = Crypt.DecryptBase64AES(response.Substring(16), encoder.GetBytes(decryptIV));
                }
                else
                {
                    response = Crypt.DecryptBase64AES(response.Substring(16), encoder.GetBytes(decryptIV), encoder.GetBytes(apiRequestInfo.aesKey));
                }
                }
                catch (Exception e)
                {
                    Debug.LogError("【SOLTEDOR】Response decode error : " + e.Message);
                    // Decode failures become code 9999 with UnknownError status and a response
                    // with no data.
                    errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
                    errorInfo.code = 9999;
                    errorInfo.exception = e;
                    connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
                    apiResponseInfo = new ApiResponseInfo();
                    apiResponseInfo.url = apiRequestInfo != null ? apiRequestInfo.url : string.Empty;
                    apiResponseInfo.errorInfo = errorInfo;
                    yield break;
                }
            }
            Debug.Log("【SOLTEDOR】ResponseParams : " + response);
            CompleteApiThread(response);
		} else {
            Debug.Log("【SOLTEDOR】HTTP Response Err : " + m_VHttp.code);
            VhttpErrorCheck(m_VHttp.code);	
		}
	}
	private void BeginApiThread() {
		connectStatus = VCHttpWebRequest.ConnectStatus.Progress;
	}
	private void CompleteApiThread(string response) {
		apiResponseInfo = new ApiResponseInfo();
		apiResponseInfo.url = apiRequestInfo != null ? apiRequestInfo.url : string.Empty;
		apiResponseInfo.errorInfo = errorInfo;

		// Non-plain replies without a brace pair leave data null yet still end as Complete; plain
		// replies are stored as they are.
		if (regex.IsMatch(response) || apiRequestInfo.isPlain == true) {
			apiResponseInfo.data = response;
		} else {
			Debug.LogError("【SOLTEDOR】Response data is regex not match !");
		}
        
		connectStatus = VCHttpWebRequest.ConnectStatus.Complete;
	}
    /// <summary>
    /// Maps a failed VHttp code to a status: timeouts become code 9900, the save-related codes 9999
    /// with an Exception status, and any other code keeps its own value as an ApiError with a
    /// WebException. The default label sits among the cases but still catches only unlisted codes.
    /// </summary>
    private void VhttpErrorCheck(int code)
    {
        switch (code)
        {
            case VHttp.VHTTP_CODE_TIMEOUT:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Timeout;
                errorInfo.code = 9900;
                connectStatus = VCHttpWebRequest.ConnectStatus.Timeout;
                break;
            default:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.ApiError;
                errorInfo.code = code;
                errorInfo.exception = new WebException();
                connectStatus = VCHttpWebRequest.ConnectStatus.WebError;
                break;
            case VHttp.VHTTP_CODE_SAVE_PATH_ERROR:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
                errorInfo.code = 9999;
                errorInfo.exception = new Exception("SAVE_PATH_ERROR");
                connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
                break;
            case VHttp.VHTTP_CODE_SAVE_IO_ERROR:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
                errorInfo.code = 9999;
                errorInfo.exception = new Exception("SAVE_IO_ERROR");
                connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
                break;
            case VHttp.VHTTP_CODE_SAVE_ACCESS_ERROR:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
                errorInfo.code = 9999;
                errorInfo.exception = new Exception("SAVE_PATH_ERROR");
                connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
                break;
            case VHttp.VHTTP_CODE_SAVE_STORAGE_ERROR:
                errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
                errorInfo.code = 9999;
                errorInfo.exception = new Exception("SAVE_STORAGE_ERROR");
                connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
                break;
        }
        // A response is built for every failure code, carrying the shared error record but no
        // data.
        apiResponseInfo = new ApiResponseInfo();
		apiResponseInfo.url = apiRequestInfo != null ? apiRequestInfo.url : string.Empty;
		apiResponseInfo.errorInfo = errorInfo;
    }
	// 返却用のresponseを取得
	public ApiResponseInfo GetResponse() {
		// Null until a run of ApiThread has finished one of its paths.
		return apiResponseInfo;
	}

    private string EscapeUri(string stringToEscape)
    {
        if (stringToEscape.Length < 32000) return Uri.EscapeDataString(stringToEscape);
        StringBuilder sb = new StringBuilder();
        int len = stringToEscape.Length / 32000;
        for (int i = 0; i <= len; i++)
        {
            if (i < len)
                sb.Append(Uri.EscapeDataString(stringToEscape.Substring(32000 * i, 32000)));
            else
                sb.Append(Uri.EscapeDataString(stringToEscape.Substring(32000 * i)));
        }
        return sb.ToString();
    }
}
}
