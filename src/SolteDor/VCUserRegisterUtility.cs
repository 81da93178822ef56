/*
 * Registers a new player with the server and reports whether this device already holds player
 * credentials. StartRegister posts to /player/create and drives the request inside the caller's
 * coroutine. EndRegist parses the reply, stores the UID, install token and private code, and then
 * reports to the callback. As in VCTransferUtility, the static _Core blocks overlapping
 * registrations and is cleared once the response has been handled. IsRegistered and UserDelete
 * work only on the stored permanent data.
 */
namespace SolteDor
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    /// <summary>
    /// ユーザー登録支援（登録がまだの場合は）
    /// </summary>
    public class VCUserRegisterUtility
    {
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

        private static Core _Core = null;



        /// <summary>
        /// The callback receives (success, body or error message, error status). It is not invoked
        /// at all when the UID check below stops the coroutine early.
        /// </summary>
        public static IEnumerator StartRegister(Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null, Dictionary<string, object> postData = null, Dictionary<string, object> getData = null)
        {

            // When this check passes, only an error is logged; no request is sent and the callback
            // is never invoked.
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID))
            {
                Debug.LogError("【SOLTEDOR】already create user !!");
                yield break;
            }

            // A concurrent call gets (false, null, Exception), just as in StartTransfer.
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

            // Unlike the transfer, no device info or fields of its own are added here, so the body
            // is exactly the caller's postData, which is empty by default.
            _Core.httpWebRequest.SetURL("/player/create");
            _Core.httpWebRequest.SetRequestParam(postData, getData);

            if (callback != null)
            {
                _Core.callback = callback;
            }

            var process = _Core.httpWebRequest.ConnectStartAsync(EndRegist);
            while (process.MoveNext())
            {
                if (_Core == null)
                {
                    break;
                }
                yield return process.Current;
            }
        }

        private static void EndRegist(ApiResponseInfo response)
        {
            bool result = false;

            if (response.result)
            {
                Debug.Log("Result:" + response.result + " 【url】->" + response.url);

                var data = MiniJson.Deserialize(response.data) as Dictionary<string, object>;

                // Either "uid" or "dlap_uid" is accepted. When both are present, "uid" wins:
                // {"uid":"A","dlap_uid":"B",...} stores A. Both private_code and install_token are
                // also required. Unlike the transfer, nothing is deleted first and no AES key is
                // stored.
                if (data != null && (data.ContainsKey("dlap_uid") || data.ContainsKey("uid")))
                {
                    if (data.ContainsKey("private_code") && data.ContainsKey("install_token"))
                    {
                        if (data.ContainsKey("uid"))
                        {
                            SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.UID, data["uid"].ToString());
                            Debug.Log("New uid is [" + data["uid"].ToString() + "]");
                        }
                        else
                        {
                            SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.UID, data["dlap_uid"].ToString());
                            Debug.Log("New dlap_uid is [" + data["dlap_uid"].ToString() + "]");
                        }

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.INSTALL_TOKEN, data["install_token"].ToString());
                        Debug.Log("New install_token is set");

                        SolteDor.Core.VCPermanentDataCore.SetData(VCPermanentData.KEY.PRIVATE_CODE, data["private_code"].ToString());
                        Debug.Log("New private_code is set");

                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                Debug.Log("Result:" + response.result + " : 【data】->" + response.data + " 【url】->" + response.url);
                // response.result is false on this branch, so this always sets false.
                result = response.result;
            }

            if (_Core.callback != null)
            {
                // On success the callback gets the raw body; otherwise it gets errorInfo.message.
                // A body that parses but lacks a required key therefore reports that message,
                // which stays string.Empty unless it was set elsewhere.
                _Core.callback.Invoke(result, result ? response.data : response.errorInfo.message, response.errorInfo.errorStatus);
            }

            _Core.httpWebRequest = null;
            _Core = null;
        }

        /// <summary>
        /// Player登録済みチェック
        /// </summary>
        public static bool IsRegistered()
        {
            // 最低限チェック
            string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            string installToken = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
            string aesKey = VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

            // A device counts as registered only when both the UID and the install token are
            // non-empty.
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(installToken))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Player情報削除
        /// </summary>
        public static void UserDelete()
        {
            // Wiping all data makes IsRegistered return false, so the next CheckUser takes the
            // first-launch path.
            VCPermanentData.DeleteAll();
        }

    }

}
