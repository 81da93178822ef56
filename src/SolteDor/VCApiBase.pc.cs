/*
 * Plain data holders for the outcome of one HTTP API call. The ApiResponseInfo constructor starts
 * from a failed result with an empty URL and body, and allocates an ApiErrorInfo that begins at
 * ErrorStatus.None with zero code and retry count. Because of that allocation, completion handlers
 * such as EndTransfer and EndRegist read response.errorInfo.errorStatus without a null check.
 */
using System;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    public class ApiErrorInfo
    {
        public VCHttpWebRequest.ErrorStatus errorStatus;
        public int retryCount;
        public int code;
        public string message;

       
        //errorが発生した際のアラート画面の操作後実行する処理
        public Action OnRetry;
        public Action OnClose;

        // Exception
        public Exception exception;

        public ApiErrorInfo()
        {
            retryCount = 0;
            code = 0;
            message = string.Empty;
            errorStatus = VCHttpWebRequest.ErrorStatus.None;
        }
    }
    
    public class ApiResponseInfo
    {
        public bool result;
        public string url;
        public string data;
        public ApiErrorInfo errorInfo;

        public ApiResponseInfo()
        {
            url = string.Empty;
            data = string.Empty;
            result = false;
            errorInfo = new ApiErrorInfo();
        }
    }
}
