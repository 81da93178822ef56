/*
 * Shows the entered nickname and full name for a last check before they are submitted. SetData
 * fills the labels. SetCloseCallback reports OK as true and NG as false to the caller. The close
 * callback added in Awake hides and destroys the popup on either button.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.NameSetting
{
    public class NameConfirmPopup : PopupBase
    {
        [SerializeField] private Button _okButton;
        [SerializeField] private Button _ngButton;
        [SerializeField] private Text _userNameLabel;
        [SerializeField] private Text _fullNameLabel;
        private NameSettingPostParameter _nameData;

        private void Awake()
        {
            this.SetCloseCallback(closeCallback_ =>
            {
                HideAndDestroySelf();
            });
        }

        public void SetData(NameSettingPostParameter nameData)
        {
            _nameData = nameData;

            // ユーザー名
            _userNameLabel.text = nameData.nickname;

            // フルネーム
            _fullNameLabel.text = nameData.last_name + nameData.first_name;
        }

        /// <summary>
        /// Adds listeners rather than replacing them, so every callback registered here, including
        /// the one from Awake, runs on each click.
        /// </summary>
        public void SetCloseCallback(System.Action<bool> closeCallback_)
        {
            _okButton.onClick.AddListener(() =>
            {
                closeCallback_(true);
            });

            _ngButton.onClick.AddListener(() =>
            {
                closeCallback_(false);
            });
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            // The back key acts like the NG button, so the caller receives false.
            if (_ngButton != null)
            {
                _ngButton.onClick.Invoke();
            }
        }
    }
}
