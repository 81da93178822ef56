/*
 * Before the first scene loads, turns Unity's default logger on in debug builds and off in all
 * other builds.
 */
using UnityEngine;

namespace RALDATOR
{
    public static class StartUpSettings
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnBeforeSceneLoad()
        {
            Debug.logger.logEnabled = Debug.isDebugBuild;
        }
    }
}
