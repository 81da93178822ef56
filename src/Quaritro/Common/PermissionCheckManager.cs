/*
 * Runs once before the first scene loads. If the external-storage write permission has not been
 * recorded as checked, it registers handlers for the plugin's permission-result and denial events
 * and watches app pause and resume. A result marks the permission checked and closes the
 * explanation popup if granted. A denial shows that popup unless the permission is granted or a
 * popup already exists. On each resume, a granted permission closes the popup and is marked
 * checked. All these handlers share the static popup reference and the first-request flag.
 */
using System;
using UniRx;
using UnityEngine;
using SolteDor;
using static SolteDor.VCPlugin;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    public static class PermissionCheckManager
    {
        private const string PERMISSION_POPUP_PATH = "Popup/RequestPermissionPopup";

        private static RequestPermissionPopup _permissionPopup = null;
        /// <summary>
        /// True until the first popup is shown, so that first popup always offers the in-app
        /// request dialog.
        /// </summary>
        private static bool _isFirstRequest = false;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnBeforeSceneLoad()
        {
            // 確認するPermissionをここに追加する
            var permission = AndroidPermission.WRITE_EXTERNAL_STORAGE;

            // The plugin keeps the checked flag by permission name; once it is set, none of the
            // handlers below are registered on later launches.
            var isPermissionChecked = VCPermissionUtility.GetPermissionChecked(permission.ToString());
            // Because isLoopCheck is false, the block runs only for an unchecked permission, and
            // the re-request branches below do nothing.
            var isLoopCheck = false;
            if ((!isPermissionChecked) || isLoopCheck)
            {
                _isFirstRequest = true;

                // 許可状態の確認処理を登録
                VCPlugin.onRequestPermissionResult += permissionStr =>
                {
                    OnRequestPermissionResult(permissionStr);
                };
                // 許可されていない場合の処理を登録
                VCPermissionUtility.onPermissionDenyed += permissionStr =>
                {
                    ShowRequestPermissionPopupIfNotGranted(permissionStr);
                };

                // アプリのアクティブ状態を監視
                Observable.EveryApplicationPause().Subscribe(status =>
                {
                    // status is true on pause and false on resume; only resume is handled, where
                    // the permission is read again after the app regains focus.
                    if (status)
                    {
						// focusOut
                    }
                    else
                    {
                        if (VCPermissionUtility.IsPermissionGranted(permission))
                        {
                            // 許可が取れているかチェックし、OKならポップアップを削除する
                            if (_permissionPopup != null)
                            {
                                UpperViewManager.HideAndDestroy(_permissionPopup.gameObject);
                            }

                            VCPermissionUtility.SetPermissionChecked(permission.ToString(), true);
                        }
                        else
                        {
                            if (isLoopCheck)
                            {
                                // ループ処理有りならgrantしない限りポップアップが表示されるように
                                Observable.FromCoroutine(() => VCPermissionUtility.RequestPermission(permission)).Subscribe();
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// ユーザーの権限ダイアログの選択結果
        /// </summary>
        /// <param name="permissionStr">許可結果</param>
        private static void OnRequestPermissionResult(string permissionStr)
        {
            // 接頭語削除
            permissionStr = VCPlugin.RemoveAndroidPermissionStr(permissionStr);

            // 確認済みに
            VCPermissionUtility.SetPermissionChecked(permissionStr, true);

            // By this point the permission is marked checked whether it was granted or denied; the
            // prefix-stripped name must match an AndroidPermission member name for this parse.
            var permission = EnumUtil.Parse<AndroidPermission>(permissionStr);
            if ( VCPermissionUtility.IsPermissionGranted( permission ) )
            {
                // 許可が取れているかチェックし、OKならポップアップを削除する
                if (_permissionPopup != null)
                {
                    UpperViewManager.HideAndDestroy(_permissionPopup.gameObject, null, true);
                }
            }
            else
            {
                var isLoopCheck = false;
                if ( isLoopCheck )
                {
                    // ループ処理有りならgrantしない限りポップアップが表示されるように
                    Observable.FromCoroutine(() => VCPermissionUtility.RequestPermission(permission)).Subscribe();
                }
            }
        }

        /// <summary>
        /// 権限がない時のみ許可を求めるアラート表示
        /// </summary>
        public static void ShowRequestPermissionPopupIfNotGranted(string permissionStr)
        {
            var permission = EnumUtil.Parse<AndroidPermission>(permissionStr);

            // 権限ある場合、既に表示中の場合はスキップ
            if (VCPermissionUtility.IsPermissionGranted(permission) || _permissionPopup != null)
            {
                return;
            }

            // Assigned before Init, so a second denial event that arrives while this popup exists
            // is skipped by the check above.
            _permissionPopup = UpperViewManager.CreateAndShow(PERMISSION_POPUP_PATH, UpperViewMode.Popup, UpperViewLayer.Alert).GetComponent<RequestPermissionPopup>();
            
            // Example: on the first denial after launch, the popup offers the system dialog even
            // if the plugin reports it as not displayable; later popups depend on the plugin's
            // answer.
            var isPermissionDisplayed = _isFirstRequest || VCPlugin.IsPermissionDisplayed(permission);
            _permissionPopup.Init(permission, isPermissionDisplayed);
            _isFirstRequest = false;
        }
    }
}
