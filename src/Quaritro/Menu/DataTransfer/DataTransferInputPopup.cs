/*
 * Collects a transfer ID and password from a popup. After validation and a yes/no confirmation, it
 * posts them with the device push token to the transfer/run endpoint. Awake wires the buttons and
 * copies each input field's text into _transferCode or _password when editing ends, so the OK
 * handler reads those fields rather than the live input text. On a successful response the local
 * user data is deleted and the returned install token, uid and private code are stored as
 * permanent data. A completion alert then sends the app to Top or Boot, depending on the current
 * scene. Cancel and the back key share one handler.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferInputPopup : PopupBase
    {
        [Header ("Buttons")]
        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _okButton;

        [Header ("Text")]
        [SerializeField]
        private InputField _transerIdInput;

        [SerializeField]
        private InputField _transerPassInput;

        /// <summary>
        /// Last value committed from the ID field when editing ends; it starts empty, which the
        /// validator rejects on length.
        /// </summary>
        public string _transferCode = string.Empty;

        public string _password = string.Empty;

        /// <summary>
        /// Receives the yes/no result of the confirmation shown when cancelling from the
        /// NameSetting scene; it is assigned from outside and passed on to the alert as is, even
        /// when null.
        /// </summary>
        public System.Action<bool> _transferCallback;

        // Use this for initialization
        void Awake()
        {
            _cancelButton.onClick.AddListener(() =>
            {
                // The popup hides and destroys itself first, and the follow-up alert is shown from
                // the completion callback only when the current scene is NameSetting; in any other
                // scene cancelling just closes the popup.
                this.HideAndDestroySelf(() =>
                {
                    if(RALDATOR.UpperView.SceneTransitionManager.currentScene == RALDATOR.UpperView.SceneType.NameSetting)
                    {
                        AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("fisrt_transfer_confirm_message"),
                                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("fisrt_transfer_confirm_no"),
                                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("fisrt_transfer_confirm_yes"),
                                                            _transferCallback,
                                                            UpperViewLayer.Alert,
                                                            AlertManager.SizeType.Medium,
                                                            true);
                    }
                });
            });

            _okButton.onClick.AddListener(OnSettingButtonClick);

            // Alphanumeric validation filters characters as they are entered; the stored value is
            // then checked again in OnSettingButtonClick against the ASCII letter-and-digit
            // pattern and the 8 to 16 length range.
            _transerIdInput.characterValidation = InputField.CharacterValidation.Alphanumeric;
            // _transferCode is updated only here, from onEndEdit, not on every keystroke.
            _transerIdInput.onEndEdit.AddListener((string code) =>
            {
                _transferCode = code;
            });

            _transerPassInput.characterValidation = InputField.CharacterValidation.Alphanumeric;
            _transerPassInput.onEndEdit.AddListener((string pass) =>
            {
                _password = pass;
            });
        }

        /// <summary>
        /// Validation stops at the first error and shows it in an error alert without contacting
        /// the server; only input that passes reaches the confirmation and the transfer request.
        /// </summary>
        public void OnSettingButtonClick()
        {
            string errorMessage = DataTransferUtility.CheckInputAndGetError(_transferCode, _password);
            if(string.IsNullOrEmpty(errorMessage) == false)
            {
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"), errorMessage);
                return;
            }

            AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                                        SingletonBehaviour<ExternalTextController>.Instance.GetText("data_transfer_confirm_message"),
                                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                                        (bool isPositive) =>
                                        {
                                            if (isPositive)
                                            {
                                                // The post body carries the committed ID and
                                                // password plus the device push token from VCPlugin.
                                                DataTransferPostParameter postParameter = new DataTransferPostParameter();
                                                postParameter.private_code = _transferCode;
                                                postParameter.password = _password;
                                                postParameter.push_token = SolteDor.VCPlugin.GetPushToken();

                                                // Connect sends the request and calls back with a
                                                // success flag and the parsed DataTransferRunDto.
                                                new DataTransferRunApi(postParameter).Connect<DataTransferRunDto>(
                                                    (bool suc, DataTransferRunDto dto) =>
                                                    {

                                                        // On failure nothing local is touched: existing user
                                                        // data and stored identifiers stay as they were.
                                                        if (suc == false) return;

                                                        // データ削除
                                                        SingletonBehaviour<ContentsDataManager>.Instance.DeleteAllUserData();

                                                        // 新規データを保存
                                                        SolteDor.Core.VCPermanentDataCore.SetData(SolteDor.VCPermanentData.KEY.INSTALL_TOKEN, dto.transfer_result.install_token);
                                                        // These three values from transfer_result replace
                                                        // the device's identifiers in permanent storage, so
                                                        // the device now holds the transferred account's
                                                        // identity.
                                                        SolteDor.Core.VCPermanentDataCore.SetData(SolteDor.VCPermanentData.KEY.UID, dto.transfer_result.uid);
                                                        SolteDor.Core.VCPermanentDataCore.SetData(SolteDor.VCPermanentData.KEY.PRIVATE_CODE, dto.transfer_result.private_code);

                                                        // 再起動時のみ保持しているキャラ正面情報もクリア
                                                        Quaritro.MilkHall.CharaPositionDataHolder.ClearPermanantData();

                                                        // 完了表示
                                                        if (RALDATOR.UpperView.SceneTransitionManager.currentScene == SceneType.DataTransfer)
                                                        {
                                                            // Both branches show the same completion alert and
                                                            // differ only in destination: from the DataTransfer
                                                            // scene OK goes to Top, and from any other scene,
                                                            // such as NameSetting, it goes to Boot.
                                                            AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_popup_title"),
                                                                                        SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_transfer_message"),
                                                                                        AlertPopup.ButtonType.Positive,
                                                                                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                                                                                        () =>
                                                                                       {
                                                                                           SceneTransitionManager.GotoScene(SceneType.Top, null, TransitionType.FadeBlack);
                                                                                       });
                                                        }
                                                        else
                                                        {
                                              
                                                                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText ("complete_popup_title"),
                                                                                          SingletonBehaviour<ExternalTextController>.Instance.GetText ("complete_transfer_message"),
                                                                                          AlertPopup.ButtonType.Positive,
                                                                                          SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_button_yes"),
                                                                                          () =>
                                                                                          {
                                                                                              SceneTransitionManager.GotoScene(SceneType.Boot, null, TransitionType.FadeBlack);
                                                                                          });

                                                        }

                                                    });
                                            }
                                        },
                                        UpperViewLayer.Alert,
                                        AlertManager.SizeType.Small);
        }

        /// <summary>
        /// The back key runs the base handling and then fires the cancel button's click listeners,
        /// so it takes the same hide-and-maybe-confirm path as tapping cancel.
        /// </summary>
        override public void OnClickBackKey()
        {
            base.OnClickBackKey();

            // Unity's overloaded null check also skips a destroyed button.
            if (_cancelButton != null)
            {
                _cancelButton.onClick.Invoke();
            }
        }
    }
}
