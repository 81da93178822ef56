/*
 * Drives app start-up in two stages. CheckUser either registers a new player (first launch, which
 * sets IsInitialWakeup) or calls boot/start to fetch the current terms, then reports through
 * resultCallback. After the user agrees, AfterAgreeing runs, in order: the fraud check, VLink
 * start, the caller's SDK coroutine, purchase init, the install and wakeup notifications and the
 * device-check update, then sets IsCompleted. The static flags carry state between the stages:
 * CheckUser must run first for the install path to happen. Once IsCompleted is set, later
 * AfterAgreeing calls only store the agreement flag.
 */
namespace SolteDor
{
    using System.Collections;
    using System.Collections.Generic;
    using Quaritro;
    using UnityEngine;
    using System;
    using Core;

    /// <summary>
    /// VCodeによる初回起動/毎回起動時に行う処理
    /// </summary>
    public class VCWakeUp
    {
        /// <summary>
        /// Both flags are static and only ever set to true here; nothing in this class resets them.
        /// </summary>
        private static bool IsInitialWakeup = false;
        private static bool IsCompleted = false;

        /// <summary>
        /// ユーザー登録情報を保持するかチェックして初回起動時ユーザー登録、通常起動時にAPIで約款をチェックする
        /// </summary>
        public static IEnumerator CheckUser(Action<bool, CreateUserInfo, AgreementInfo> resultCallback)
        {
            // もしユーザーIDを保持していない場合は初回起動
            if (!VCUserRegisterUtility.IsRegistered())
            {
                Debug.Log("ユーザーID未発行");
                IsInitialWakeup = true;
                // No terms were fetched on first launch, so agreement is reported as needed with
                // version -1. created and errorMessage come straight from StartRegister's
                // callback: the body on success, the error message on failure. If StartRegister
                // returns without calling back, resultCallback is not invoked either.
                yield return VCUserRegisterUtility.StartRegister((result, data, errorStatus) => {
                    var userInfo = new CreateUserInfo() { created = result, errorMessage = data, errorStatus = errorStatus };
                    var agreementInfo = new AgreementInfo() { needAgree = true, updated = false, version = -1, message = null };
                    resultCallback.Invoke(result, userInfo, agreementInfo);
                });
            }
            else
            {
                Debug.Log("ユーザーID発行済");
                bool succeeded = false;

                // ユーザーIDを発行した場合はアプリケーションのアップデート状況確認時にIDを利用する
                VCHttpWebRequest appliCheckRequest = new VCHttpWebRequest();
                appliCheckRequest.SetURL("/boot/start");

                // These defaults stand when the response has no agreement_info: no agreement
                // needed, version -1, no message.
                AgreementInfo agreementInfo = new AgreementInfo() { needAgree = false, updated = false, version = -1, message = null };
                // When terms are present, needAgree becomes true, version takes m_agreement_id,
                // and updated reflects whether a POLICY_AGREED value is stored.
                new BootStartApi().Connect<BootStartDto>((suc, dto) => {
                    succeeded = suc;
                    if (dto != null && dto.agreement_info != null)
                    {
                        agreementInfo.needAgree = true;
                        agreementInfo.version = dto.agreement_info.m_agreement_id;
                        agreementInfo.message = dto.agreement_info.description;
                        bool agreed = VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.POLICY_AGREED);
                        agreementInfo.updated = agreed;
                    }
                });

                // The coroutine resumes only after the connect callback reports success, so
                // succeeded is true by the time resultCallback is invoked below.
                yield return new WaitUntil(() => {
                    return succeeded;
                });
                CreateUserInfo userInfo = new CreateUserInfo() { created = false, errorMessage = null, errorStatus = VCHttpWebRequest.ErrorStatus.None };
                resultCallback.Invoke(succeeded, userInfo, agreementInfo);
            }
        }

        /// <summary>
        /// 約款に同意して最終的に行う初期化やバックエンドへ社内IDの生成通知処理を呼び出す
        /// </summary>
        public static IEnumerator AfterAgreeing(IEnumerator callExternalSDKCoroutine)
        {
            // 約款に同意したタイミングで行う独自の処理をここに記載
            // 例:初期データのダウンロード通知などを
            VCPermanentDataCore.SetData(VCPermanentData.KEY.POLICY_AGREED, "1");

            // POLICY_AGREED is written before this check, so repeat calls still record the
            // agreement but skip the rest of start-up.
            if (IsCompleted)
            {
                yield break;
            }

            // チートツールチェックライブラリの呼び出し
            yield return CheckFraud();
            // vlinkのスタート処理
            VCVLinkUtility.Start();

            // On first launch the coroutine waits two seconds before the external SDK step; on
            // later launches it waits a single frame.
            if (IsInitialWakeup)
            {
                yield return new WaitForSeconds(2.0f);
            }
            else
            {
                yield return null;
            }

            // The caller's SDK coroutine runs after the fraud check and VLink start, and before
            // purchase init and the server notifications.
            yield return callExternalSDKCoroutine;

            CreateDebugMemoryInfo();

            // 初回起動時のみインストール、起動時に毎回ウェイクアップ通知を行うようにする
            PurchasePlugin.CallPluginInitPurchase(isCheckLocalData: true);

            // adId is string.Empty when the plugin returns none, and it is sent as is.
            string adId = VCVLinkUtility.GetAdID();
            
            // On first launch the install notification finishes before the wakeup notification
            // starts. Later launches send only wakeup. Both paths then set the push token.
            if (IsInitialWakeup)
            {
                // 初回起動はインストール通知
                var installProcess = InstallAchievement(adId);
                while (installProcess.MoveNext())
                {
                    yield return installProcess.Current;
                }
                var wakeupProcess = WakeupAchievement(adId);
                while (wakeupProcess.MoveNext())
                {
                    yield return wakeupProcess.Current;
                }
                VCPlugin.SetPushToken();
            }
            else
            {
                var wakeupProcess = WakeupAchievement(adId);
                while (wakeupProcess.MoveNext())
                {
                    yield return wakeupProcess.Current;
                }
                var isShotcutBoot = false;
				if (!isShotcutBoot) {
                    VCPlugin.SetPushToken();
                }
            }

            // IsCompleted is set only after the device-check update finishes. If this coroutine is
            // stopped earlier, the next call runs the whole sequence again.
            yield return FinishWakeupProcess();
        }

        private static IEnumerator CheckFraud()
        {
            // The call passes fixed arguments and returns at once; this coroutine does not wait
            // for a result.
            VgPlugin.CheckFraudInfo("https://game-api.example/v1/vguard/", "https://game-support.example//vguard/errorreport_jp.php", "57:FC:34:8B:AC:47:0C:FB:F2:F8:11:52:C8:EA:54:6A:98:F9:1F:E2");
            yield break;
        }

        /// <summary>
        /// Install and wakeup send the same body (ad_id and device_uid) to different endpoints. The
        /// response is ignored; the callback only drops the local reference.
        /// </summary>
        private static IEnumerator InstallAchievement(string adId)
        {
            Dictionary<string, object> sendDict = new Dictionary<string, object>();
            sendDict.Add("ad_id", adId);
            sendDict.Add("device_uid", VCVLinkUtility.GetVID());

            VCHttpWebRequest httpWebRequest = new VCHttpWebRequest();
            httpWebRequest.SetURL("/boot/install");
            httpWebRequest.SetRequestParam(sendDict, null);
            var process = httpWebRequest.ConnectStartAsync((response) => {
                httpWebRequest = null;
            });
            while (process.MoveNext())
            {
                yield return process.Current;
            }
        }

        private static IEnumerator WakeupAchievement(string adId)
        {
            Dictionary<string, object> sendDict = new Dictionary<string, object>();
            sendDict.Add("ad_id", adId);
            sendDict.Add("device_uid", VCVLinkUtility.GetVID());
            VCHttpWebRequest httpWebRequest = new VCHttpWebRequest();
            httpWebRequest.SetURL("/boot/wakeup");
            httpWebRequest.SetRequestParam(sendDict, null);
            var process = httpWebRequest.ConnectStartAsync((response) => {
                httpWebRequest = null;
            });
            while (process.MoveNext())
            {
                yield return process.Current;
            }
        }

        private static IEnumerator FinishWakeupProcess()
        {
            var process = VCDeviceCheck.StartUpdate();
            while (process.MoveNext())
            {
                yield return process.Current;
            }

            IsCompleted = true;
        }

        /// <summary>
        /// ユーザー登録情報
        /// </summary>
        public class CreateUserInfo
        {
            /// <summary>
            /// created is StartRegister's result on first launch and always false on later
            /// launches; errorMessage holds the response body on success, not only errors.
            /// </summary>
            public bool created;
            public string errorMessage;
            public VCHttpWebRequest.ErrorStatus errorStatus;
        }

        /// <summary>
        /// 規約情報
        /// </summary>
        public class AgreementInfo
        {
            /// <summary>
            /// version is -1 when no terms were received, and updated is filled only when terms
            /// were received.
            /// </summary>
            public bool needAgree;
            public bool updated;
            public int version;
            public string message;
        }

        private static void CreateDebugMemoryInfo()
        {
        }
    }

}
