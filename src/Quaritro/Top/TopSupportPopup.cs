/*
 * Support popup for the title screen, offering data transfer, a support web page, cache clearing
 * and cancelling privacy policy consent. Initialize must be called after the popup is created; it
 * binds every button and stores an optional close callback. The close button, the back key and the
 * cache flow all end in ClosePopup, which destroys the popup and then runs that callback. Cache
 * clearing and consent cancellation each sit behind yes/no alerts and continue in coroutines
 * started on this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Quaritro.Menu;
using Quaritro.Menu.DataTransfer;
using RALDATOR.UpperView;

namespace Quaritro.Top
{
    public class TopSupportPopup : PopupBase
    {
        [SerializeField]
        private UnityEngine.UI.Button _transferButton;

        [SerializeField]
        private UnityEngine.UI.Button _contactButton;

        [SerializeField]
        private UnityEngine.UI.Button _chacheClearButton;

        [SerializeField]
        private UnityEngine.UI.Button _ppCancelButton;

        [SerializeField]
        private UnityEngine.UI.Button _closeButton;

        [SerializeField]
        private DataTransferInputPopup _inputPopup;

        /// <summary>
        /// Optional. It stays null when Initialize gets no argument, and ClosePopup then skips it.
        /// </summary>
        private UnityAction _closeCallback;

        #region public methods

        /// <summary>
        /// Each button's listeners are removed before adding, so calling Initialize again replaces
        /// the handlers instead of stacking duplicates.
        /// </summary>
        public void Initialize(UnityAction closeCallback_ = null )
        {
            _closeCallback = closeCallback_;

            // 閉じるボタン
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
                {
                    ClosePopup();
                });
            // 引継ぎボタン
            _transferButton.onClick.RemoveAllListeners();
            _transferButton.onClick.AddListener(() =>
                {
                    // Shows the serialized input popup in popup mode while this popup stays open
                    // underneath.
                    UpperViewManager.CreateAndShow(_inputPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                });
            // お問合せ
            _contactButton.onClick.RemoveAllListeners();
            _contactButton.onClick.AddListener(() =>
                {
                    WebviewPopupManager.Show(
                        "/webview/page/support",
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("contact_as")
                    );
                });
            // キャッシュクリア
            _chacheClearButton.onClick.RemoveAllListeners();
            // Cache clearing starts only when the player answers yes; answering no does nothing.
            _chacheClearButton.onClick.AddListener(() =>
                {
                    AlertManager.ShowYesNoAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("chache_clear_confirm_message"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        (isYes) =>
                        {
                            if (isYes == true)
                            {
                                StartCoroutine(ClearChache());
                            }
                        },
                        UpperViewLayer.Alert,
                        AlertManager.SizeType.Small
                    );
                });
            // プライバシーポリシー解除
            _ppCancelButton.onClick.RemoveAllListeners();
            // Needs two yes answers in a row. The second alert opens only after a yes on the
            // first, and CancelPrivacyPolicy runs only after a yes on the second.
            _ppCancelButton.onClick.AddListener(() =>
                {
                    AlertManager.ShowYesNoAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_cancel_confirm_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_cancel_confirm_message"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        (isYes) =>
                        {
                            if(isYes == true)
                            {
                                AlertManager.ShowYesNoAlert(
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_cancel_confirm_title"),
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_cancel_confirm_message_2"),
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                                    (isYes2) =>
                                    {
                                        if (isYes2)
                                        {
                                            StartCoroutine(CancelPrivacyPolicy());
                                        }
                                    },
                                    UpperViewLayer.Alert,
                                    AlertManager.SizeType.Medium
                                );
                            }
                        },
                        UpperViewLayer.Alert,
                        AlertManager.SizeType.Medium
                    );
                });
        }

        /// <summary>
        /// Outside debug builds it first calls the cancellation API and, only on success, wipes all
        /// PlayerPrefs; debug builds skip both steps and keep existing prefs. The flag is written
        /// after the wipe so that it survives, and Save persists it before the final alert is
        /// shown.
        /// </summary>
        public IEnumerator CancelPrivacyPolicy()
        {
            if (!Debug.isDebugBuild)
            {
                bool succeeded = false;
                yield return new AgreementCancelPrivacyPolicyApi().ConnectAndWait((bool suc, BaseDto dto) =>
                    {
                        succeeded = suc;
                    });
                if (!succeeded)
                {
                    // A failed request stops here, so the prefs are neither wiped nor flagged and
                    // no alert appears.
                    yield break;
                }
                PlayerPrefs.DeleteAll();
            }
            PlayerPrefs.SetInt("privacy_policy_canceled", 1);
            PlayerPrefs.Save();
            AlertManager.ShowAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_cancel_confirm_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_canceled_message"),
                new AlertPopup.ButtonSettings[0],
                UpperViewLayer.Alert,
                AlertManager.SizeType.Small);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Deletes the files first and waits for the player to confirm the completion alert. It
        /// then closes this popup, running any close callback, and moves to the name setting scene.
        /// </summary>
        private IEnumerator ClearChache()
        {
            MenuTopController.DeleteFiles();
            yield return AlertManager.ShowConfirmAlertAndWait(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("chache_cleared_confirm_message"));
            ClosePopup();
            SceneTransitionManager.GotoScene(SceneType.NameSetting, transition: TransitionType.BgChange);
            yield break;
        }
        /// <summary>
        /// The popup is hidden and destroyed before the callback runs.
        /// </summary>
        private void ClosePopup()
        {
            // close
            UpperViewManager.HideAndDestroy(gameObject);

            if (_closeCallback != null)
            {
                _closeCallback();
            }
        }

        /// <summary>
        /// The back key reuses the close button's handler, so it follows the same path as a tap. If
        /// the button reference is missing, nothing beyond the base handling happens.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }

        #endregion
    }
}
