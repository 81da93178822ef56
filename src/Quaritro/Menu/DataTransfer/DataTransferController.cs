/*
 * Data transfer menu scene. On entry it sets the back button, then CoGetAndRefresh fetches the
 * transfer details, sets the title and description, and wires the input and setting buttons. The
 * setting popup receives the fetched DTO and, through its callback, writes the new private code
 * and password into that same DTO, so the popup shows the saved values when reopened without
 * another request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferController : SceneControllerBase
    {
        public const string HELP_PATH = "/webview/page/help";

        [Header("Buttons")]
        [SerializeField]
        private Button _settingButton;

        [SerializeField]
        private Button _inputButton;

        [Header("Popup")]
        [SerializeField]
        private DataTransferInputPopup _inputPopup;

        [SerializeField]
        private DataTransferSettingPopup _settingPopup;

        private DataTransferDto _dto;

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // Returning to MenuTop uses BackScene's default transition; any other previous scene
            // goes back with BgChange.
            RALDATOR.SingletonMonoBehaviourWithCreator<Quaritro.Common.NavigationController, Quaritro.Common.NavigationController.Factory>.Instance.SetBackButtonCallback(() =>
            {
                // ユーザー情報から戻った場合
                if (SceneTransitionManager.prevScene == SceneType.MenuTop)
                {
                    SceneTransitionManager.BackScene();
                    return;
                }

                SceneTransitionManager.BackScene(TransitionType.BgChange);
            });
            yield return this.CoGetAndRefresh();
        }

        public IEnumerator CoGetAndRefresh()
        {
            var succeeded = false;
            yield return new DataTransferDetailApi().ConnectAndWait<DataTransferDto>((suc, dto) =>
            {
                succeeded = suc;

                this._dto = dto;
            });
            // If the request fails, the title, description and buttons are left unchanged.
            if (!succeeded)
            {
                yield break;
            }
            RALDATOR.SingletonMonoBehaviourWithCreator<Quaritro.Common.NavigationController, Quaritro.Common.NavigationController.Factory>.Instance.SetTitle(SingletonBehaviour<ExternalTextController>.Instance.GetText("data_transfer_title"));
            RALDATOR.SingletonMonoBehaviourWithCreator<Quaritro.Common.NavigationController, Quaritro.Common.NavigationController.Factory>.Instance.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_descriotion_DataTransfer_new"));

            // Listeners are cleared before being added, so calling CoGetAndRefresh again does not
            // stack handlers on either button.
            _inputButton.onClick.RemoveAllListeners();
            _inputButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow(_inputPopup, UpperViewMode.Popup, UpperViewLayer.Popup); }
            );

            _settingButton.onClick.RemoveAllListeners();
            _settingButton.onClick.AddListener(() =>
                {
                    var animPopup = UpperViewManager.CreateAndShow(_settingPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    // The popup gets the same DTO object that the callback below updates.
                    animPopup.SetData(this._dto, (privateCode, password) =>
                    {
                        // 1 marks that a password is now set, matching the int flag in
                        // TransferDetailDto.
                        this._dto.transfer_detail.is_set_password = 1;
                        this._dto.transfer_detail.password = password;

                        this._dto.transfer_detail.private_code = privateCode;
                    });
                }
            );
        }
    }
}
