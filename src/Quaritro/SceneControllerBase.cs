/*
 * Base for scene controllers that implements the transition hooks as overridable coroutines.
 * Entering a scene turns off multi-touch, starts BGM and, when dressing is allowed, replaces the
 * background sprite. Disappearing stops voices over one second. A static flag shared by all scenes
 * records whether an auto test was started, so a later scene restarts the test on appear while the
 * tutorial flag is set.
 */
using UnityEngine;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using System.Collections;
using System.Linq;

namespace Quaritro
{
    /// <summary>
    /// 各シーンコントローラの基底クラス
    /// </summary>
    public abstract class SceneControllerBase : MonoBehaviour, ITransitionHandler
    {
        [SerializeField]
        protected string BGMFileName;
        protected bool IsReadyTest;
        protected bool IsNotAgreed;

        static bool IsTestStarted = false;

        protected void Awake()
        {
        }

        public virtual IEnumerator OnEnterScene()
        {
            Input.multiTouchEnabled = false;

            // 着せ替え中のBGM設定
            if (BGMManager.CanDressBGM())
            {
                // In the dressing case, PlayBGM gets true even when BGMFileName is empty;
                // otherwise a scene with no name plays nothing.
                yield return StartCoroutine(BGMManager.Instance.PlayBGM(BGMFileName, true));
            }
            else
            {
                if (!string.IsNullOrEmpty(BGMFileName))
                {
                    yield return StartCoroutine(BGMManager.Instance.PlayBGM(BGMFileName, false));
                }
            }

            // 着せ替え中の背景設定
            if (BackgroundImageManager.CanDressBackground())
            {
                // First throws InvalidOperationException when no SpriteRenderer sits on an object
                // named Background, ending this coroutine.
                var spr_rend = FindObjectsOfType<SpriteRenderer>().First(
                    sr => sr.gameObject.name == "Background"
                );
                yield return BackgroundImageManager.Instance.ReplaceBackgroundImage(spr_rend);
            }
        }

        public virtual IEnumerator OnAppearScene()
        {
            if (IsTestStarted && SingletonBehaviour<ContentsDataManager>.Instance.commonData.is_tutorial)
            {
                // Started without being awaited, so OnAppearScene completes at once.
                StartCoroutine(StartAutoTest());
            }

            yield break;
        }

        public virtual IEnumerator OnDisappearScene()
        {
            SoundManager.Voice.StopAll(1f);
            yield break;
        }

        public virtual IEnumerator OnExitScene()
        {
            yield break;
        }

        protected virtual IEnumerator StartAutoTest()
        {
            IsTestStarted = true;
            yield break;
        }

        protected virtual IEnumerator StopAutoTest()
        {
            IsTestStarted = false;
            yield break;
        }
    }
}
