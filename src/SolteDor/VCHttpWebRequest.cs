/*
 * Drives an API call with retries for a caller. ConnectStartAsync or PlainConnectStartAsync
 * creates a fresh VCHttpWebRequestSubThreadCtrl per attempt, pumps it, unwraps the JSON reply and
 * hands the response to the callback. After the callback the loop waits until IsFinish is set,
 * either by Close, by the error record's OnRetry or OnClose actions, or by a reply with result
 * true, and it repeats only when OnRetry was chosen. Common POST and GET fields are merged into
 * the request first, and the sub controller also uses AddCommonPostParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;
using System.Text.RegularExpressions;

namespace SolteDor {
public class VCHttpWebRequest
{
	//======================================================================//
	// Const
	//======================================================================//
	public enum ConnectStatus {
		None = 0,
		Progress,
		Timeout,
		Complete,
		WebError,
		UnknownError
	}

	//======================================================================//
	// Param
	//======================================================================//
    private VCHttpWebRequestSubThreadCtrl ctrl;
	private ApiRequestInfo apiRequestInfo;
	private ApiResponseInfo apiResponseInfo;
	private bool IsRetry;
	private bool IsFinish;

    //======================================================================//
    // MISC
    //======================================================================//
    private Regex regex = new Regex(@"\{(.*)\}");

    //======================================================================//
    // MISC(API Error)
    //======================================================================//
    public enum ErrorStatus
    {
		None = 0,
		Timeout,
		Transferred,
		Maintenance,
		MaintenanceParts,
		ForceUpdate,
		ApiError,
		Exception,
	}

	//======================================================================//
	// Method
	//======================================================================//
	public VCHttpWebRequest() {
		Initialize();
	}
	// コネクト状態(主に通信できてなさそうか等を呼び出し元で判断したい時用)
	public ConnectStatus connectStatus {
		get {
			// Before any attempt there is no controller, so None is returned.
			if (ctrl != null) {
				return ctrl.connectStatus;
			} else {
				return ConnectStatus.None;
			}
		}
	}
	// デストラクタ
	~VCHttpWebRequest() {
        Debug.Log("【SOLTEDOR】VCHttpWebRequest Instance Close");
		// Finalization only sets the wait flags and drops the controller.
		Close();
        ctrl = null;
	}
	// 初期化処理
	public void Initialize() {
		// A new request object discards the URL, parameters and plain flag, so SetURL and
		// SetRequestParam must follow any call to this.
		apiRequestInfo = new ApiRequestInfo();
		IsRetry = false;
		IsFinish = false;
        ctrl = null;
    }
    public void SetRequestParam(Dictionary<string, object> postDataMap, Dictionary<string, object> getDataMap)
    {
        // ConnectStartAsync later writes common keys into these same dictionaries.
        apiRequestInfo.postDataMap = postDataMap;
        apiRequestInfo.getDataMap = getDataMap;
    }
    public void SetURL(string url)
    {
        apiRequestInfo.url = url;
    }
	public IEnumerator ConnectStartAsync(Action<ApiResponseInfo> callback, bool enableCrypt = false) {
        //共通パラメータ追加
        apiRequestInfo.postDataMap = AddCommonPostParam(apiRequestInfo.postDataMap);
        apiRequestInfo.getDataMap = AddCommonGetParam(apiRequestInfo.getDataMap);
        apiRequestInfo.uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);

        // 暗号化
        if (enableCrypt)
        {
            //AES 256暗号化利用時は事前共有キーの使用ポリシーに変更
            apiRequestInfo.aesKey = "REPLACE_WITH_32_CHAR_AES_KEY____";
        }

        int retryCount = 0;
        do
        {
            // A new controller per attempt is required, since each one runs only once.
            ctrl = new VCHttpWebRequestSubThreadCtrl(enableCrypt);

            apiResponseInfo = null;
            IsRetry = false;
            IsFinish = false;

            IEnumerator thread = ctrl.StartThread(apiRequestInfo, () =>
            {
                OnRetry();
            }, () =>
            {
                Close();
            });
            // Forwards each inner step's value, which is null, so one step passes per frame in a
            // coroutine.
            while (thread.MoveNext())
            {
                yield return thread.Current;
            }

            switch (ctrl.connectStatus)
            {
                case ConnectStatus.WebError:
                case ConnectStatus.UnknownError:
                    Error();
                    break;
                case ConnectStatus.Timeout:
                    Timeout();
                    break;
                case ConnectStatus.Complete:
                    ConnectComplete();
                    break;
            }

            // Data is unwrapped only when present; error replies carry none and keep result false.
            if (ctrl.GetResponse() != null)
            {
                apiResponseInfo = ctrl.GetResponse();
                if (string.IsNullOrEmpty(apiResponseInfo.data) == false)
                {
                    ReceptCommonPostParam(ref apiResponseInfo);
                }
                // 再接続カウントを格納する
                if (apiResponseInfo.errorInfo != null)
                {
                    // Stored on the shared error record, so the first attempt reports 0 and the
                    // one after a retry reports 1.
                    apiResponseInfo.errorInfo.retryCount = retryCount;
                }
            }

            // 呼び出し元へ返却
            if (callback != null)
            {
                // The callback runs after success too; it receives null only if the controller
                // built no response.
                callback(apiResponseInfo);
            }

            // Blocks until Close, OnRetry or OnClose is invoked; a reply with result true has
            // already called Close, but after a failure the coroutine waits here until the caller
            // picks one.
            while (IsFinish == false)
            {
                yield return null;
            }

            //リトライならパラメータ更新
            if (IsRetry)
            {
                retryCount = retryCount + 1;
                // The next attempt sends retry_count equal to the number of retries so far, e.g. 1
                // after the first retry.
                apiRequestInfo.postDataMap = UpdateRetryCount(apiRequestInfo.postDataMap, retryCount);
            }
        } while (IsRetry);
	}

    /// <summary>
    /// Public and static because the sub controller reuses it for the plain fields sent next to
    /// encrypted data. A null map is replaced by a new one, and existing keys are overwritten.
    /// </summary>
    public static Dictionary<string,object> AddCommonPostParam(Dictionary<string,object> postDataMap)
    {
        if (postDataMap == null)
        {
            postDataMap = new Dictionary<string, object>();
        }
        postDataMap["dlap_uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        postDataMap["uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        postDataMap["install_token"] = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
        postDataMap["appli_version"] = VCPlugin.GetAppliVersion();
        postDataMap["platform_id"] = 9;
        postDataMap["retry_count"] = 0;

        // VDAQ VID を挿入
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.POLICY_AGREED))
        {
            postDataMap["vid"] = VCPlugin.GetVdaqVID();
            postDataMap["old_vid"] = VCPlugin.GetOldVID();
        }
        else
        {
            postDataMap["vid"] = string.Empty;
            postDataMap["old_vid"] = string.Empty;
        }
        return postDataMap;
    }
    /// <summary>
    /// The query always carries uid and pfid, even when the caller passed no GET map.
    /// </summary>
    private Dictionary<string, object> AddCommonGetParam(Dictionary<string, object> getDataMap)
    {
        if (getDataMap == null)
        {
            getDataMap = new Dictionary<string, object>();
        }
        getDataMap["uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        getDataMap["pfid"] = 9;
        return getDataMap;
    }
    private Dictionary<string,object> UpdateRetryCount(Dictionary<string,object> postDataMap,int count)
    {
        if (postDataMap == null)
        {
            postDataMap = new Dictionary<string, object>();
        }

        postDataMap["retry_count"] = count;

        return postDataMap;
    }
    /// <summary>
    /// Unwraps the server envelope in place: data is replaced by the JSON of its data node, and
    /// result is read from the result node. For example, {"result":1,"data":{"a":2}} leaves data as
    /// {"a":2}, result true and the wait closed.
    /// </summary>
    private void ReceptCommonPostParam(ref ApiResponseInfo apiResponseInfo)
    {
        string response = apiResponseInfo.data;
        apiResponseInfo.result = false;
        // Records already marked Exception are left untouched, with result false.
        if (apiResponseInfo.errorInfo.errorStatus != ErrorStatus.Exception)
        {
            Dictionary<String, object> resAssociations = new Dictionary<string, object>();
            if (response != null)
            {
                if (regex.IsMatch(response))
                {
                    resAssociations = MiniJson.Deserialize(response) as Dictionary<String, object>;
                }
                else
                {
                    Debug.LogError("【SOLTEDOR】PostParam_type is not json matching !!");
                }
            }
            // When the reply is not JSON-like the dictionary stays empty, so data keeps the raw
            // text and result stays false.
            if (resAssociations.ContainsKey("data"))
            {
                apiResponseInfo.data = MiniJson.Serialize(resAssociations["data"]);
            }
            if (resAssociations.ContainsKey("result"))
            {
                string value = resAssociations["result"].ToString();
                int val = 0;
                // Accepts numbers, where only 1 means success, or true/false text, where
                // bool.Parse ignores case and throws on anything else.
                if (Int32.TryParse(value, out val))
                {
                    apiResponseInfo.result = (val == 1) ? true : false;
                }
                else
                {
                    apiResponseInfo.result = bool.Parse(value);
                }
            }
            if (apiResponseInfo.result == false)
            {
                // A false result is ApiError unless the error node's error_status maps to a more
                // specific status; without that node the code stays as before.
                apiResponseInfo.errorInfo.errorStatus = ErrorStatus.ApiError;
                if (resAssociations.ContainsKey("error"))
                {
                    Dictionary<String, object> errorData = resAssociations["error"] as Dictionary<String, object>;
                    if (errorData.ContainsKey("error_status"))
                    {
                        apiResponseInfo.errorInfo.code = int.Parse(errorData["error_status"].ToString());
                        apiResponseInfo.errorInfo.errorStatus = ErrorStatusByCode(apiResponseInfo.errorInfo.code);
                    }
                    if (errorData.ContainsKey("error_message"))
                    {
                        apiResponseInfo.errorInfo.message = errorData["error_message"].ToString();
                    }
                }
            }
            else
            {
                //正常に通信完了したらio使用解放
                apiResponseInfo.result = true;
                // Success closes the wait before the callback runs, so the loop ends without
                // caller action.
                Close();
            }
        }
    }
    
    /// <summary>
    /// Only ERROR_CODE values for ForceUpdate, Maintenance, MaintenanceParts and Transferred get
    /// their own status; any other code, defined or not, is ApiError.
    /// </summary>
    private ErrorStatus ErrorStatusByCode(int errorCode)
    {
        if (Enum.IsDefined(typeof(VCConfig.ERROR_CODE), apiResponseInfo.errorInfo.code))
        {
            VCConfig.ERROR_CODE errorCodeStatus = (VCConfig.ERROR_CODE)apiResponseInfo.errorInfo.code;
            switch (errorCodeStatus)
            {
                case VCConfig.ERROR_CODE.ForceUpdate:
                    return ErrorStatus.ForceUpdate;
                case VCConfig.ERROR_CODE.Maintenance:
                    return ErrorStatus.Maintenance;
                case VCConfig.ERROR_CODE.MaintenanceParts:
                    return ErrorStatus.MaintenanceParts;
                case VCConfig.ERROR_CODE.Transferred:
                    return ErrorStatus.Transferred;
            }
        }
        return ErrorStatus.ApiError;
    }

    private void OnRetry() {
		// Setting both flags ends the wait, and the do-while then runs another attempt.
		IsRetry = true;
		IsFinish = true;
	}
	private void ConnectComplete() {
        Debug.Log("【SOLTEDOR】API ConnectComplete!!!!!");
    }
	private void Timeout() {
        Debug.Log("【SOLTEDOR】API Timeout!!!!!");
    }
	private void Error() {
        Debug.Log("【SOLTEDOR】API Error!!!!!");
    }

	public void Close() {
		// Ends the wait without a retry, so the connect loop finishes.
		IsRetry = false;
		IsFinish = true;
	}
	// Plain通信処理
	public IEnumerator PlainConnectStartAsync(Action<ApiResponseInfo> callback) {
		// The flag stays set on this request object, so later calls on this instance stay plain
		// until Initialize runs. Plain mode adds no common fields and never encrypts.
		apiRequestInfo.isPlain = true;
        int retryCount = 0;
        do
        {
            ctrl = new VCHttpWebRequestSubThreadCtrl(false);

            apiResponseInfo = null;
            IsRetry = false;
            IsFinish = false;

            IEnumerator thread = ctrl.StartThread(apiRequestInfo, () =>
            {
                OnRetry();
            }, () =>
            {
                Close();
            });
            while (thread.MoveNext())
            {
                yield return thread.Current;
            }

            switch (ctrl.connectStatus)
            {
                case ConnectStatus.WebError:
                case ConnectStatus.UnknownError:
                    Error();
                    break;
                case ConnectStatus.Timeout:
                    Timeout();
                    break;
                case ConnectStatus.Complete:
                    ConnectComplete();
                    break;
            }

            if (ctrl.GetResponse() != null)
            {
                apiResponseInfo = ctrl.GetResponse();

                if (string.IsNullOrEmpty(apiResponseInfo.data) == false)
                {
                    // Plain replies that are not JSON-like still reach here and end with result
                    // false and an ApiError status.
                    ReceptCommonPostParam(ref apiResponseInfo);
                }

                // 再接続カウントを格納する
                if (apiResponseInfo.errorInfo != null)
                {
                    apiResponseInfo.errorInfo.retryCount = retryCount;
                }
            }

            // 呼び出し元へ返却
            if (callback != null)
            {
                callback(apiResponseInfo);
            }

            while (IsFinish == false)
            {
                yield return null;
            }

            //リトライならパラメータ更新
            if (IsRetry)
            {
                retryCount = retryCount + 1;
                apiRequestInfo.postDataMap = UpdateRetryCount(apiRequestInfo.postDataMap, retryCount);
            }
        } while (IsRetry);
    }
}
}
