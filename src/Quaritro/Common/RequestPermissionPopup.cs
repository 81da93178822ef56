/*
 * Confirmation popup that explains a missing Android permission. Init picks the text key and the
 * yes action from isPermissionDisplayed: true asks for the system permission dialog again, and
 * false opens the app's settings screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SolteDor;
using static SolteDor.VCPlugin;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    public class RequestPermissionPopup : PopupBase
    {
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Text _title;
        [SerializeField]
        private Text _message;

        private Action _onClickYes;

        /// <summary>
        /// Popupを初期化.
        /// </summary>
        public void Init(AndroidPermission permission, bool isPermissionDisplayed)
        {
            var message = string.Empty;
            var externalManager = ExternalTextController.Instance;

            if (isPermissionDisplayed)
            {
                // The text key is the prefix plus the enum name, so each permission needs its own
                // entry in the external text.
                message = externalManager.GetText("permission_explan_confirm_" + permission.ToString());
                _onClickYes = () =>
                {
                    VCPlugin.ShowDialogToRequestPermission(permission);
                };
            }
            else
            {
                message = externalManager.GetText("permission_setting_confirm_" + permission.ToString());
                _onClickYes = () =>
                {
                    VCPlugin.LaunchSettingsToRequestPermission();
                };
            }

            _title.text = externalManager.GetText("confirm_popup_title");
            _message.text = message;
            // Cleared first, so calling Init again leaves only one handler.
            _yesButton.onClick.RemoveAllListeners();
            _yesButton.onClick.AddListener(() =>
            {
                // The chosen action runs only after the popup has been hidden and destroyed.
                HideAndDestroySelf(() =>
                {
                    if(_onClickYes != null)
                    {
                        _onClickYes();
                    }
                });
            });
        }
    }
}
