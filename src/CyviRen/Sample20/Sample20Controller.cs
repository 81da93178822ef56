/*
 * Sound demo: buttons play or stop two BGM tracks and play three sound effects through
 * SoundManager, and a toggle chooses between a 1 second fade and none. OnEnterScene registers all
 * five clips with AudioClipLoader and then waits for ResourceDownloader, so the scene's entry
 * coroutine does not finish until that download completes. Leaving the scene stops the BGM.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UpperView;

namespace CyviRen.Sample20
{
    public class Sample20Controller : SceneControllerBase
    {
        [Header("Button")]
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [Header("BGM")]
        [SerializeField] private UnityEngine.UI.Button _bgm01Button = null;
        [SerializeField] private UnityEngine.UI.Button _bgm02Button = null;
        [SerializeField] private UnityEngine.UI.Button _bgmStopButton = null;
        [SerializeField] private UnityEngine.UI.Toggle _crossFadeToggle = null;
        [Header("SE")]
        [SerializeField] private UnityEngine.UI.Button _se01Button = null;
        [SerializeField] private UnityEngine.UI.Button _se02Button = null;
        [SerializeField] private UnityEngine.UI.Button _se03Button = null;

        /// <summary>
        /// Sound buttons are wired in Awake, while the back button is wired in OnEnterScene.
        /// </summary>
        private void Awake()
        {
            _bgm01Button.onClick.AddListener(delegate
            {
                // The toggle is read at click time, so changing it affects the next press: on
                // passes 1, off passes 0.
                SoundManager.BGM.Play("bgm01", _crossFadeToggle.isOn ? 1f : 0f);
            });

            _bgm02Button.onClick.AddListener(delegate
            {
                SoundManager.BGM.Play("bgm02", _crossFadeToggle.isOn ? 1f : 0f);
            });

            _bgmStopButton.onClick.AddListener(delegate
            {
                // Uses the same toggle rule as the play buttons.
                SoundManager.BGM.Stop(_crossFadeToggle.isOn ? 1f : 0f);
            });

            _se01Button.onClick.AddListener(delegate
            {
                SoundManager.SE.Play("se_01");
            });

            _se02Button.onClick.AddListener(delegate
            {
                SoundManager.SE.Play("se_02");
            });

            _se03Button.onClick.AddListener(delegate
            {
                // Unlike the other two effects, se_03 is played with explicit extra arguments.
                SoundManager.SE.Play("se_03", 0f, false, 0.25f);
            });
        }

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            AudioClipLoader.BGM.RegisterDownloadInfo("bgm01");
            AudioClipLoader.BGM.RegisterDownloadInfo("bgm02");
            AudioClipLoader.SE.RegisterDownloadInfo("se_01");
            AudioClipLoader.SE.RegisterDownloadInfo("se_02");
            AudioClipLoader.SE.RegisterDownloadInfo("se_03");
            // All clips must be registered before this call, because this coroutine waits for the
            // download to finish.
            yield return ResourceDownloader.StartDownloadAndWait();
        }

        public override IEnumerator OnExitScene()
        {
            // Called without a duration, so the fade on exit is left to Stop's default.
            SoundManager.BGM.Stop();
            yield break;
        }
    }
}
