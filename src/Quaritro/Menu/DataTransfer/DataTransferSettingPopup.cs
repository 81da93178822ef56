/*
 * Lets the user set a password for their transfer ID and posts both through DataTransferEditApi.
 * SetData fills the ID field and stores the success callback. Edits are copied into _transferCode
 * and _password when a field's editing ends. After the same validation as the input popup and a
 * successful response, the OK button on a completion alert hands the code and password to the
 * callback and hides the popup. A copy button puts the ID field's text on the clipboard.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System;

namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferSettingPopup : PopupBase
    {
        [Header ("Buttons")]
        [SerializeField]
        private Button _copyButton;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _settingButton;


        [Header ("Text")]
        [SerializeField]
        private InputField _transerIdInput;

        [SerializeField]
        private InputField _transerPassInput;

        /// <summary>
        /// Text that shows a fixed marker when the server reports a password already set.
        /// </summary>
        [SerializeField]
        private Text _defaultPass;
         
        public string _transferCode = string.Empty;

        public string _password = string.Empty;



        /// <summary>
        /// Success callback from SetData, called with the committed ID and password; may be null.
        /// </summary>
        private System.Action<string,string> _callback;

        // Use this for initialization
        void Awake()
        {
            _cancelButton.onClick.AddListener(()=>
            {
                this.HideAndDestroySelf();
            });

            // Clears any listeners already on the button, including ones set up in the Inspector,
            // before adding the copy handler.
            _copyButton.onClick.RemoveAllListeners();
            _copyButton.onClick.AddListener(()=>
            {
                // Copies the field's current text rather than the committed _transferCode.
                UniClipboard.SetText(_transerIdInput.text);

                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("copy_transfer_id"), () =>
                    {
                    });
            });

            _transerIdInput.characterValidation = InputField.CharacterValidation.Alphanumeric;
            _transerIdInput.onEndEdit.AddListener((string code) =>
            {
                _transferCode = code;
                // Copy becomes usable only while the committed ID is non-empty.
                _copyButton.interactable = !string.IsNullOrEmpty(_transferCode);
            });

            _transerPassInput.characterValidation = InputField.CharacterValidation.Alphanumeric;
            _transerPassInput.onEndEdit.AddListener((string pass) =>
            {
                _password = pass;
            });

            _settingButton.onClick.AddListener(OnSettingButtonClick);
         }

        public void SetData(DataTransferDto data, System.Action<string,string> successCallback)
        {
            _callback = successCallback;

            // Sets the field and _transferCode together, since assigning text does not go through
            // the end-of-edit handler.
            _transerIdInput.text = _transferCode = data.transfer_detail.private_code;

            // is_set_password is compared with 1; any other value leaves _defaultPass as it is.
            if (data.transfer_detail.is_set_password == 1)
            {
                _defaultPass.text = " 設定済";
            }
        }


        public void OnSettingButtonClick()
        {
            string errorMessage = DataTransferUtility.CheckInputAndGetError(_transferCode, _password);
            if (string.IsNullOrEmpty(errorMessage) == false)
            {
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"), errorMessage);
                return;
            }
            
            DataTransferPostParameter postParameter = new DataTransferPostParameter();
            postParameter.private_code = _transferCode;
            postParameter.password = _password;

            // Unlike the transfer/run request, no push token is attached here.
            new DataTransferEditApi(postParameter).Connect<DataTransferDto>
                (
                    (bool suc, DataTransferDto dto) =>
                    {
                        // A failed edit leaves the popup open and the callback uncalled.
                        if (suc == false) return;

                        AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_popup_title"),
                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_transfer_id_message"),
                                            AlertPopup.ButtonType.Positive,
                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                                            () =>
                                            {

                                                // The callback runs before HideSelf, and only after
                                                // the user acknowledges the alert.
                                                if(_callback != null)
                                                {
                                                    _callback(_transferCode, _password);
                                                }

                                                HideSelf();
                                            }, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                    }
                );

            return;
        }

        override public void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (_cancelButton != null)
            {
                _cancelButton.onClick.Invoke();
            }
        }

      
    }
}
