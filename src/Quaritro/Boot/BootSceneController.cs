/*
 * Drives the first scene at app start. OnAppearScene deletes the downloaded external text file,
 * then stops early in two cases: to offer a full data wipe when an OBT uid is stored, or to show a
 * privacy-policy notice when that policy was cancelled. Otherwise it runs ExecBootProcess. That
 * process gets storage permission, retries the user check until it passes or maintenance or a
 * forced update sends the player elsewhere, handles agreement notices and consent, runs the
 * post-agreement calls with SDK setup, and sends a start event. Only when userCheckSucceeded ends
 * true does the screen wait for a tap, or five seconds, before going to name setting.
 */
using System.Collections;
using System.IO;
using SolteDor;
using UnityEngine;
using RALDATOR.UI;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using Quaritro.Common;
using Quaritro;
using Quaritro.CardList;
using Quaritro.Card;
using DG.Tweening;
using System.Collections.Generic;
using com.adjust.sdk;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Quaritro.Boot
{
    /// <summary>
    /// ブートシーンのコントロールクラス
    /// </summary>
    public class BootSceneController : SceneControllerBase
    {
        [SerializeField] GraphicCollider _screen;

        /// <summary>
        /// Set by ExecBootProcess; it stays false when maintenance or a forced update leaves that
        /// process, so OnAppearScene then stops without going to name setting.
        /// </summary>
        private bool userCheckSucceeded = false;

        private AgreementPopupController _agreementPopup;

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // アプリバックグラウンド時の音量制御有効
            OnApplicationPauseManager.Instance.Activate();

            // 外部取得テキストファイルを削除
            string external_text = ExternalTextController.Instance.DOWNLOAD_JSON_PATH;
            if (File.Exists(external_text))
                File.Delete(external_text);


            // OBT版の場合、通常のセーブデータと衝突しないように、OBT版で起動しているかどうか判断するために削除対象としたい
            string encryptUid = PlayerPrefs.GetString(VCPermanentData.KEY.UID + "_obt", null);
            // Confirming the alert wipes user data, PlayerPrefs, permanent data, and every file
            // and top-level directory under the persistent path, then reloads the Boot scene;
            // without confirmation boot goes no further.
            if (!string.IsNullOrEmpty(encryptUid))
            {
                // 初期化して終了させるようなポップアップを出して
                var popup = AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("alert_popup_title"), ExternalTextController.Instance.GetText("obt_user_alert_popup_message"), () =>
                {

                    // ContentsDataManagerのデータ初期化
                    SingletonBehaviour<ContentsDataManager>.Instance.DeleteAllUserData();

                    // PlayerPreves
                    PlayerPrefs.DeleteAll();

                    // VCPermanentData
                    VCPermanentData.DeleteAll();

                    // 永続データパス以下のデータ削除
                    {
                        string[] files = System.IO.Directory.GetFiles(VCPlugin.GetPersistentDataPath());
                        foreach (string file in files)
                            SolteDor.VCLocalFileAccess.Delete(file);

                        string[] dirs = System.IO.Directory.GetDirectories(VCPlugin.GetPersistentDataPath(), "*", System.IO.SearchOption.TopDirectoryOnly);
                        foreach (string file in dirs)
                            SolteDor.VCLocalFileAccess.Delete(file);
                    }

                    // 初期化が終わったら初期シーンへ
                    SceneTransitionManager.GotoScene(SceneType.Boot);

                }, UpperViewLayer.Alert, AlertManager.SizeType.Medium);

                // OBT版のお知らせが位置が違ったので、ここだけずらす
                popup.GetComponentInChildren<UnityEngine.UI.Button>().transform.localPosition = popup.GetComponentInChildren<UnityEngine.UI.Button>().transform.localPosition + new Vector3(0f, 37f);
                
                yield break;
            }

            // プライバシーポリシーキャンセル．エラー表示後再度起動で表示
            if (PlayerPrefs.GetInt("privacy_policy_canceled", 0) == 1)
            {
                // The alert gets an empty button list, and boot stops here.
                var popup = AlertManager.ShowAlert(ExternalTextController.Instance.GetText("privacy_policy_cancel_confirm_title"), ExternalTextController.Instance.GetText("privacy_policy_canceled_message"), new AlertPopup.ButtonSettings[0], UpperViewLayer.Alert, AlertManager.SizeType.Small);
                yield break;
            }

            // 起動処理
            yield return this.ExecBootProcess();
            if (!userCheckSucceeded)
                yield break;

            // 5秒のあいだに画面クリックが発生したらフローを進めるが、
            // クリックが発生しなかったら進める
            #region GoToNextScene
            bool tapScreenFlag = false;
            // Whichever comes first, a tap or the five-second timeout, removes the listener and
            // moves on; tapScreenFlag keeps the timeout from starting a second transition.
            _screen.AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, _ =>
            {
                _screen.RemoveEventListeners(UnityEngine.EventSystems.EventTriggerType.PointerClick);
                tapScreenFlag = true;
                SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
            });
            yield return new WaitForSeconds(5f);
            if (!tapScreenFlag)
            {
                _screen.RemoveEventListeners(UnityEngine.EventSystems.EventTriggerType.PointerClick);
                SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
            }
            #endregion 
                
        }



        /// <summary>
        /// Checks the storage permission, then repeats the user check, then handles agreements and
        /// the post-agreement calls. The order matters, because agreementInfo and userInfo are only
        /// filled by a successful check.
        /// </summary>
        private IEnumerator ExecBootProcess()
        {
     
            // CheckUser結果
            VCWakeUp.CreateUserInfo userInfo = null;
            VCWakeUp.AgreementInfo agreementInfo = null;

            // まずストレージへのアクセス権を許可する。
            VCPlugin.AndroidPermission permission = VCPlugin.AndroidPermission.WRITE_EXTERNAL_STORAGE;
            if (VCPermissionUtility.GetPermissionChecked(permission.ToString()))
            {
                // パーミッション既に許可していたらスルー
            }
            else
            {
                // パーミッションの確認
                yield return StartCoroutine(VCPermissionUtility.RequestPermission(permission));
            }

            // ユーザー登録
            userCheckSucceeded = false;
            // Retries until the user check succeeds; only maintenance or a forced update leaves the coroutine.
            while (!userCheckSucceeded)
            {
                yield return VCWakeUp.CheckUser((result, info, agreement) =>
                {
                    userCheckSucceeded = result;
                    userInfo = info;
                    agreementInfo = agreement;
                });

                // ユーザーチェックが失敗した場合は処理停止
                if (!userCheckSucceeded)
                {
                    // On failure userInfo is read for the error status.
                    switch (userInfo.errorStatus)
                    {
                        // メンテナンスの場合はメンテナンスシーンに移行(引数にメンテナンス文言)
                        case VCHttpWebRequest.ErrorStatus.Maintenance:
                        case VCHttpWebRequest.ErrorStatus.MaintenanceParts:
                            SceneTransitionManager.GotoScene(SceneType.Maintenance, userInfo.errorMessage, TransitionType.BgChange);
                            yield break;

                        // 強制アプデの場合は強制アプデシーンにいどう
                        case VCHttpWebRequest.ErrorStatus.ForceUpdate:
                            SceneTransitionManager.GotoScene(SceneType.ForceUpdate, null, TransitionType.BgChange);
                            // Leaves the coroutine, so no retry runs behind the update scene.
                            yield break;

                        default:
                            // Any other error shows a connection alert, waits for it to close,
                            // then pauses 0.3 seconds before the loop checks the user again.
                            yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("connection_error_title"), ExternalTextController.Instance.GetText("api_connect_error_message"));
                            break;
                    }
                    yield return new WaitForSeconds(0.3f);

                }
             
            }
            
            
            // An updated agreement with a message shows that message first, even when no new
            // consent is needed.
            if (agreementInfo.updated && !string.IsNullOrEmpty(agreementInfo.message))
            {
                yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("agreement_update_title"), agreementInfo.message);
                yield return new WaitForSeconds(0.3f);
            }
     
            if (agreementInfo.needAgree)
            {
                // 同意が必要な場合はポップアップ表示
                this.IsNotAgreed = true;
                bool agreed = false;
                _agreementPopup = UpperViewManager.CreateAndShow<AgreementPopupController>("Popup/AgreementPopup", UpperViewMode.Popup, UpperViewLayer.Popup);
                if (agreementInfo.updated)
                {
                    // The popup is given the agreement version only when the agreement was
                    // updated.
                    _agreementPopup.agreementVersion = agreementInfo.version;
                }
                _agreementPopup.onAgree = () => {
                    // agreed becomes true only after the popup has been hidden and destroyed, so
                    // the wait below also covers its closing.
                    UpperViewManager.HideAndDestroy(_agreementPopup.gameObject, () => agreed = true);
                };
                yield return new WaitUntil(() => agreed);
            }

            // The loading view stays up through the post-agreement calls and the start event.
            LoadingViewManager.Show(LoadingType.Default);
            
            // 同意後の通信処理
            yield return VCWakeUp.AfterAgreeing(this.StartExternalSdk());;


            // ゲーム開始解析データの送信
            if (userInfo.created)
            {
                // A newly created user sends the VID event; a returning user sends the wake-up
                // event.
                AdjustSettings.TrackEventVID();
            }
            else
            {
                AdjustSettings.TrackEventWakeUp();
            }
            
            LoadingViewManager.Hide(LoadingType.Default);
            

            // テストファイル用のフラグ
            this.IsReadyTest = true;
        }

        /// <summary>
        /// 外部SDKセットアップ
        /// </summary>
        /// <returns></returns>
        public IEnumerator StartExternalSdk()
        {
            // Only the Adjust object is set up, synchronously, before the coroutine ends.
            this.CreateAdjustObject();
            yield break;
        }

        /// <summary>
        /// Adjustセットアップ
        /// </summary>
        public void CreateAdjustObject()
        {
            // Adjust
            GameObject obj = GameObject.Find("Adjust");
            // The lookup by name avoids a second Adjust object when the Boot scene is loaded
            // again, for example after the OBT data wipe; the object survives scene loads.
            if(obj == null)
            {
                GameObject Adjust = new GameObject("Adjust");
                UnityEngine.GameObject.DontDestroyOnLoad(Adjust);
                Adjust.AddComponent<com.adjust.sdk.Adjust>();
            }
        }

    
    }
}
