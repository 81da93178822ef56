/*
 * Static facade over the SceneTransitionProcess singleton: the state properties and navigation
 * calls forward straight to its Instance. After the first scene loads, if the active scene's name
 * is a SceneType member, it asks the process once to start up that scene, guarded by a static
 * flag. It also exposes five lazily created UnityEvents for scene lifecycle points, and coroutine
 * wrappers that load and unload additive scenes by enum name.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

namespace RALDATOR.UpperView
{
    public static class SceneTransitionManager
    {
        /// <summary>
        /// Set on the first qualifying startup so that StartUpScene is requested only once.
        /// </summary>
        static bool _initialized = false;

        #region Properties

        /// <summary>
        /// Read-only views of the process state; prevScene and nextScene are nullable, so callers
        /// must handle there being none.
        /// </summary>
        public static SceneType currentScene { get { return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.currentScene; } }
        public static SceneType? prevScene { get { return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.prevScene; } }
        public static SceneType? nextScene { get { return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.nextScene; } }
        public static TransitionType currentTransitionType { get { return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.currentTransitionType; } }
        public static object currentSceneParam { get { return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.currentSceneParam; } }

        #endregion

        #region UnityEvent

        class Process : SingletonMonoBehaviour<SceneTransitionProcess>
        {
        } // SceneUpdateProcess

        static UnityEvent _onStartUpScene;
        static UnityEvent _onEnterScene;
        static UnityEvent _onAppearScene;
        static UnityEvent _onDisappearScene;
        static UnityEvent _onExitScene;

        public static UnityEvent onStartUpScene
        {
            // Each event accessor creates its UnityEvent on first access, so listeners can
            // subscribe before any transition and never get null.
            get { if (_onStartUpScene == null) { _onStartUpScene = new UnityEvent(); } return _onStartUpScene; }
        }
        public static UnityEvent onEnterScene
        {
            get { if (_onEnterScene == null) { _onEnterScene = new UnityEvent(); } return _onEnterScene; }
        }

        /// <summary>
        /// フェーズ1が始まりシーンの出現が始まるタイミングです。
        /// </summary>
        public static UnityEvent onAppearScene
        {
            get { if (_onAppearScene == null) { _onAppearScene = new UnityEvent(); } return _onAppearScene; }
        }

        /// <summary>
        /// フェーズ2が始まりシーンの消滅が始まるタイミングです。
        /// </summary>
        public static UnityEvent onDisappearScene
        {
            get { if (_onDisappearScene == null) { _onDisappearScene = new UnityEvent(); } return _onDisappearScene; }
        }

        public static UnityEvent onExitScene
        {
            get { if (_onExitScene == null) { _onExitScene = new UnityEvent(); } return _onExitScene; }
        }

        /// <summary>
        /// Unityが起動した時に一度だけ呼ばれます。
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnAfterSceneLoad()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            // Enum.IsDefined compares the scene name with SceneType member names exactly, case
            // included; a scene whose name is not a member skips startup entirely.
            if (System.Enum.IsDefined(typeof(SceneType), sceneName) == false)//定義されていない
            {
                return;
            }

            if (!_initialized)
            {
                _initialized = true;
                SingletonMonoBehaviour<SceneTransitionProcess>.Instance.StartUpScene();
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// 指定したシーンに切り替えます。
        /// </summary>
        /// <param name="nextScene">指定シーン</param>
        /// <param name="sceneParam">遷移先のシーンに受け渡すパラメータ</param>
        /// <param name="transition">画面遷移演出設定 nullならDefaultTransitionでshowを呼び、非nullならそれでshowを呼ぶ</param>
        public static void GotoScene(SceneType nextScene, object sceneParam = null, TransitionType? transition = null)
        {
            // No checks happen here; every argument, nulls included, goes straight to the process.
            SingletonMonoBehaviour<SceneTransitionProcess>.Instance.GotoScene(nextScene, sceneParam, transition);
        }

        /// <summary>
        /// 一つ前のシーンにもどります。
        /// </summary>
        /// <param name="transitionType">遷移演出を制御する</param>
        /// <returns></returns>
        public static bool BackScene(TransitionType? transitionType = null)
        {
            // Returns whatever the process reports; CanBackScene gives the same answer in advance
            // without navigating.
            return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.BackScene(transitionType);
        }

        /// <summary>
        /// 現在のシーンのprevSceneにセットし、指定したnextSceneとsceneParamをセットしてシーン遷移する。
        /// つまり、プレビュー起動時に呼ぶと、直前がEditorSceneとして保存しつつプレビューへシーン遷移できる。
        /// </summary>
        /// <param name="nextScene"></param>
        /// <param name="sceneParam"></param>
        /// <param name="transition"></param>
        public static void GotoBackScene(SceneType nextScene, object sceneParam = null, TransitionType? transition = null)
        {
            SingletonMonoBehaviour<SceneTransitionProcess>.Instance.GotoBackScene(nextScene, sceneParam, transition);
        }


        /// <summary>
        /// 古いSceneへの遷移ができるかを確認します。
        /// </summary>
        /// <returns>戻れる場合はtrue、戻れない場合はfalse</returns>
        public static bool CanBackScene()
        {
            return SingletonMonoBehaviour<SceneTransitionProcess>.Instance.CanBackScene();
        }

        public static IEnumerator LoadAdditiveScene(AdditiveSceneType additiveSceneType)
        {
            // The scene is looked up by the enum member's name, so each AdditiveSceneType member
            // must match a scene name in the build; the caller resumes once the async load
            // completes.
            yield return SceneManager.LoadSceneAsync(additiveSceneType.ToString(), LoadSceneMode.Additive);
        }
        public static IEnumerator UnloadAdditiveScene(AdditiveSceneType additiveSceneType)
        {
            // Unloads by the same enum-derived name and yields the operation, so the caller
            // resumes after the unload finishes.
            yield return SceneManager.UnloadSceneAsync(additiveSceneType.ToString());
        }


        public static void ShowTransitionViewOnly(TransitionType transitionType, bool executeOnDisappearScene, Action onFinishAnimation)
        {
            // Forwards unchanged to the process, which decides how the flag and the finish
            // callback are used.
            SingletonMonoBehaviour<SceneTransitionProcess>.Instance.ShowTransitionViewOnly(transitionType, executeOnDisappearScene, onFinishAnimation);
        }
        #endregion
    }
}
