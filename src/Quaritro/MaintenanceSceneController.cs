/*
 * Maintenance scene: shows the app version, then opens the maintenance popup with the scene
 * parameter as its message. The popup's retry action sends the app back to the Boot scene.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System.Collections;

namespace Quaritro
{
    public class MaintenanceSceneController : SceneControllerBase
    {
        #region Field
        [SerializeField]
        Text _versionLabel;
        #endregion

        #region Override
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // The label shows "Ver." followed by the app version string.
            this._versionLabel.text = "Ver." + SolteDor.VCPlugin.GetAppliVersion(false);
            // モーダル表示
            var maintenancePop = LoadMaintenancePopup();
            var popup = maintenancePop.GetComponent<MaintenancePopup>();

            // SetData is called on the popup instance returned by CreateAndShow, not on the loaded
            // prefab.
            UpperViewManager.CreateAndShow(
                popup,
                UpperViewMode.Popup,
                UpperViewLayer.Popup).SetData(
                (string)SceneTransitionManager.currentSceneParam,
                () =>
                    {
                        SceneTransitionManager.GotoScene(SceneType.Boot, null, TransitionType.BgChange);
                    });
        }
        #endregion

        #region Private Method
        GameObject LoadMaintenancePopup()
        {
            // Resources.Load returns null when no asset exists at this path, and Unity objects
            // then evaluate to false.
            var maintenancePop = (GameObject)Resources.Load("Prefabs/Maintenance/MaintenancePopup");
            if (maintenancePop)
            {
                return maintenancePop;
            }
            return null;
        }
        #endregion
    }
}
