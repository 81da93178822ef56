/*
 * Before the first scene loads, instantiates a persistent overlay prefab and caches its tap and
 * trail effect controllers. This happens only when the active scene's name matches a SceneType
 * member. The static setters then toggle each controller's emission and do nothing when the
 * overlay or that controller is absent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RALDATOR.UpperView
{
    public class OverlayViewManager
    {
        private static TapEffectController tapEffectController;
        private static TrailEffectController trailEffectController;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoad()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            // For scenes outside the SceneType enum no overlay is made, and both controllers stay
            // null.
            if (System.Enum.IsDefined(typeof(SceneType), sceneName) == false)
            {
                return;
            }

            var overlayView = GameObjectUtil.InstantiateFromResources("Prefabs/OverlayViewContainer");
            overlayView.name = "OverlayViewContainer";
            Object.DontDestroyOnLoad(overlayView);

            tapEffectController = overlayView.GetComponentInChildren<TapEffectController>();
            trailEffectController = overlayView.GetComponentInChildren<TrailEffectController>();
        }

        public static void SetTapEffectEnabled(bool enabled)
        {
            if (tapEffectController != null)
            {
                tapEffectController.emissionEnabled = enabled;
            }
        }

        public static void SetTrailEffectEnabled(bool enabled)
        {
            if (trailEffectController != null)
            {
                trailEffectController.emissionEnabled = enabled;
            }
        }
    }
}
