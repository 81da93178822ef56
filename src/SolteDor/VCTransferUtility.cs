/*
 * Runs an account transfer as a coroutine. StartTransfer builds a POST body from device info, the
 * transfer ID, the password and the old VID, sends it to the transfer endpoint and yields the
 * request's steps. EndTransfer receives the response and, when the body is a valid success, wipes
 * all permanent data and stores the new UID, install token, private code and AES key. The static
 * _Core holds the one in-flight request and its callback from start to response. While it is set,
 * a second call fails at once with ErrorStatus.Exception.
 */
namespace SolteDor
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    /// <summary>
    /// 別IDからのアカウント移行機能
    /// </summary>
    public class VCTransferUtility
    {
        /// <summary>
        /// Bundles the request and the caller's callback for a single transfer; StartTransfer
        /// creates a fresh one for each run.
        /// </summary>
        private class Core
        {
            public VCHttpWebRequest httpWebRequest;
            public Action<bool, string, VCHttpWebRequest.ErrorStatus> callback;

            public Core()
            {
                httpWebRequest = new VCHttpWebRequest();
            }

            ~Core()
            {
                httpWebRequest = null;
                callback = null;
            }
        }

        /// <summary>
        /// Set by StartTransfer and cleared by EndTransfer; while it is non-null, every further
        /// StartTransfer call is rejected.
        /// </summary>
        private static Core _Core = null;


        /// <summary>
        /// アカウント移行の実行
        /// </summary>
        /// <param name="privateCode">引継ぎID</param>
        /// <param name="password">パスワード</param>
        /// <param name="callback">結果の返却先(TRUE->成功、FALSE->失敗)</param>
        /// <param name="postData">追加のパラメータ</param>
        /// <param name="getData">追加のパラメータ</param>
        public static IEnumerator StartTransfer(string privateCode, string password, Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null, Dictionary<string, object> postData = null, Dictionary<string, object> getData = null)
        {
            // A concurrent call gets (false, null, Exception) and ends without sending anything;
            // the running transfer is left untouched.
            if (_Core != null)
            {
                if (callback != null)
                {
                    callback.Invoke(false, null, VCHttpWebRequest.ErrorStatus.Exception);
                }
                yield break;
            }
            _Core = new Core();

            if (postData == null)
            {
                postData = new Dictionary<string, object>();
            }

            // The transfer fields are assigned after the device info is merged in, so they take
            // the values given here whatever postData held before.
            postData = VCDeviceCheck.AddDeviceInfo(postData);

            postData["private_code"] = privateCode;
            postData["password"] = password;
            postData["old_vid"] = VCPlugin.GetOldVID();

            _Core.httpWebRequest.SetURL("/contents/webroot/user_transfer_api.php");
            _Core.httpWebRequest.SetRequestParam(postData, getData);

            if (callback != null)
            {
                _Core.callback = callback;
            }


            // The request enumerator is stepped inside this coroutine. The loop stops as soon as
            // EndTransfer has cleared _Core, so the caller's coroutine finishes once the response
            // has been handled.
            var process = _Core.httpWebRequest.ConnectStartAsync(EndTransfer);
            while (process.MoveNext())
            {
                if (_Core == null)
                {
                    break;
                }
                yield return process.Current;
            }
        }

        private static void EndTransfer(ApiResponseInfo response)
        {
            bool result = false;

            if (response.result)
            {
                Debug.Log("Result:" + response.result + " 【url】->" + response.url);

                // The as-cast yields null for any body that is not a JSON object, which falls
                // through and leaves result false.
                var data = MiniJson.Deserialize(response.data) as Dictionary<string, object>;
                bool status = false;

                // Success needs a status that parses as true plus dlap_uid, install_token, private_code and secret_key.
                // Any other body leaves result false and stores nothing.
                if (data != null && data.ContainsKey("status") && bool.TryParse(Convert.ToString(data["status"]), out status) && status)
                {
                    if (data.ContainsKey("dlap_uid") && data.ContainsKey("install_token") && data.ContainsKey("private_code") && data.ContainsKey("secret_key"))
                    {
                        // Everything stored is wiped before the new values are written, so no data
                        // from the previous account stays alongside them.
                        VCPermanentData.DeleteAll();

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.UID, data["dlap_uid"].ToString());
                        Debug.Log("New dlap_uid is [" + data["dlap_uid"].ToString() + "]");

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.INSTALL_TOKEN, data["install_token"].ToString());
                        Debug.Log("New install_token is set");

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.PRIVATE_CODE, data["private_code"].ToString());
                        Debug.Log("New private_code is set");

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.AES_KEY, data["secret_key"].ToString());

                        result = true;
                    }
                }
            }
            else
            {
                Debug.Log("Result:" + response.result + " : 【data】->" + response.data + " 【url】->" + response.url);
                result = false;
            }

            // On both success and failure the callback gets the raw response body, together with
            // the error status taken from errorInfo.
            if (_Core.callback != null)
            {
                _Core.callback.Invoke(result, response.data, response.errorInfo.errorStatus);
            }

            // Clearing _Core ends the loop in StartTransfer and lets a new transfer start.
            _Core.httpWebRequest = null;
            _Core = null;
        }



    }

}
