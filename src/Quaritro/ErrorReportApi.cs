/*
 * Posts a client error message to the report/client_error endpoint without a loading view and
 * ignores any error response. Reports are throttled: any report within 5 seconds of the last send
 * is dropped, not queued.
 */
using UnityEngine;
using Quaritro.Common;

namespace Quaritro {
    public class ErrorReportApi : AbstractApi
    {
        private static float LastSendTime = 0;

        public override string ApiName { get { return "report/client_error"; } }
        public override bool IsHideLoadingView { get { return true; } }

        public override bool IsIgnoreError { get { return true; } }

        // エラー報告
        public static void SendClientErrorReport(string message)
        {
            float minInterval = 5f; // 最小インターバル
            // LastSendTime starts at 0, so reports made in the first 5 seconds after startup are
            // also dropped. For example, at 3 s, 0 + 5 > 3 and the method returns.
            if (LastSendTime + minInterval > Time.realtimeSinceStartup)
            {
                return;
            }

            // 改行文字を取り除く
            message = message.Replace("\n", string.Empty).Replace("\r", string.Empty);

            IApi api = new ErrorReportApi();
            api.PostParameter.Add("message", message);
            api.Connect<BaseDto>(null);

            // The time is recorded once Connect has been called, not when the request completes.
            LastSendTime = Time.realtimeSinceStartup; // 送信時刻記録保存
        }
    }
}
