/*
 * Runs one account-transfer request as a coroutine. It adds device info, the transfer id,
 * password, action and old id to the post data, sends it through VCHttpWebRequest, and on a
 * successful response checks the JSON body. The last value the coroutine yields is the
 * RequestResult, so a caller stepping it by hand reads Current after the final step, while
 * apiCallback receives the raw response in every case where the callback runs. A successful Get
 * writes the transferred account keys into permanent storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    public class VCStandardTransferUtility
    {
        public enum RequestAction
        {
            /// <summary>
            /// Sent as the integer transfer_action field.
            /// </summary>
            Set  = 1,
            Get  = 2,
        }

        public enum RequestResult
        {
            Success = 0,
            ParamError = 1,
            ConnectError = 2,
        }

        public static IEnumerator StartRequest(
            string transferId, 
            string password, 
            RequestAction action, 
            Action<ApiResponseInfo> apiCallback = null,
            Dictionary<string, object> postData = null,
            Dictionary<string, object> getData = null
        )
        {
            if (postData == null)
            {
                postData = new Dictionary<string, object>() { };
            }

            postData = VCDeviceCheck.AddDeviceInfo(postData);

            postData["transfer_id"] = transferId;
            postData["password"] = password;
            postData["transfer_action"] = (int)action;
            postData["old_vid"] = VCPlugin.GetOldVID(false);

            VCHttpWebRequest webRequest = new VCHttpWebRequest();
            webRequest.SetURL("/contents/webroot/user_standard_transfer_api.php"); 
            webRequest.SetRequestParam(postData, getData);

            // Stays ConnectError unless the callback runs with a successful response.
            RequestResult result = RequestResult.ConnectError;

            IEnumerator process = webRequest.ConnectStartAsync(response => {
                if (response.result)
                {
                    result = checkResponseData(action, response.data);
                }

                if(apiCallback != null)
                {
                    apiCallback(response);
                }
            }, false);

            // Steps the request's enumerator directly, one step per frame, so it runs inside this
            // coroutine; whatever it yields is dropped.
            while (process.MoveNext())
            {
                yield return null;
            }

            yield return result;
        }

        /// <summary>
        /// Expects a JSON object with a boolean status, and false maps to ParamError. A Set action,
        /// or a Get without all four account fields, still returns Success.
        /// </summary>
        private static RequestResult checkResponseData(RequestAction action, string data)
        {
            var resultData = MiniJson.Deserialize(data) as Dictionary<string, object>;

            var status = (bool)resultData["status"];
            if (!status) 
            {
                return RequestResult.ParamError;
            }

            switch (action)
            {
                case RequestAction.Get:
                    // Replaces every stored value before writing the transferred account;
                    // this only happens when all four account keys are present in the
                    // response.
                    if (resultData.ContainsKey("dlap_uid") && resultData.ContainsKey("install_token")
                        && resultData.ContainsKey("private_code") && resultData.ContainsKey("secret_key"))
                    {
                        VCPermanentData.DeleteAll();
                        
                        VCPermanentDataCore.SetData(VCPermanentData.KEY.UID, resultData["dlap_uid"].ToString());
                        Debug.Log("New dlap_uid is " + "[" + resultData["dlap_uid"].ToString() + "]");
                        
                        VCPermanentDataCore.SetData(VCPermanentData.KEY.INSTALL_TOKEN, resultData["install_token"].ToString());
                        Debug.Log("New install_token is set");

                        VCPermanentDataCore.SetData(VCPermanentData.KEY.PRIVATE_CODE, resultData["private_code"].ToString());
                        Debug.Log("New private_code is set");

                        // The secret_key field is stored under the AES_KEY entry.
                        VCPermanentDataCore.SetData(VCPermanentData.KEY.AES_KEY, resultData["secret_key"].ToString());
                    }
                    break;
            }

            return RequestResult.Success;
        }
    }
}
