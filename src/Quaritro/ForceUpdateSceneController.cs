/*
 * Scene shown when a forced update is required. It shows the app version, then opens a confirm
 * alert that can never be dismissed for good.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro
{
    public class ForceUpdateSceneController : SceneControllerBase
    {
        /// <summary>
        /// バージョン表記
        /// </summary>
        [SerializeField]
        Text _versionLabel;

        public override IEnumerator OnEnterScene()
        {
            // Base scene entry runs first, so the label is set only after it finishes.
            yield return base.OnEnterScene();

            _versionLabel.text = "Ver." + SolteDor.VCPlugin.GetAppliVersion(false);

            // 強制アップデートアラート表示
            ShowForceUpdateAlert();
            yield break;
        }

        /// <summary>
        /// 強制アップデートアラート表示
        /// </summary>
        private void ShowForceUpdateAlert()
        {
            RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_update_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_forceupdate_popup_message"),
                () =>
                {
                    // Shows a fresh alert before opening the store URL, so after every confirm the
                    // alert is on screen again and the scene offers no way forward.
                    ShowForceUpdateAlert();
                    //アラート表示し、ストアへ遷移させます

                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.quaritro");
                },
                RALDATOR.UpperView.UpperViewLayer.Alert,
                RALDATOR.UpperView.AlertManager.SizeType.Small
                );
        }
    }
}
