/*
 * Drives the title screen. Once common content data has loaded, it wires a tap-to-start area, a
 * support popup button and an external link button. When the scene appears, it plays a random
 * title-call voice. A tap plays a sound, hides the tap area and fires the animator trigger; the
 * animation handler's end callback then routes the player according to the stored tutorial step.
 * Steps that route nowhere fall through to a white fade. The fade's callback starts a coroutine
 * that calls the home API and moves to the login bonus scene or to home, passing the returned data
 * along.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Quaritro.Card;
using Quaritro.Home;
using Quaritro.Model;
using Quaritro.Tutorial;
using Quaritro.Menu;
using RALDATOR.UI;
using RALDATOR.Sound;
using RALDATOR.UpperView;

namespace Quaritro.Top
{
    public class TopSceneController : SceneControllerBase
    {
        [SerializeField]
        private GraphicCollider _tapScreenCollider;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private AnimationEventCommon _animationEventHandler;

        [SerializeField]
        private UnityEngine.UI.Button _supportButton;

        [SerializeField]
        private UnityEngine.UI.Button _twitterButton;

        [SerializeField]
        private UnityEngine.UI.Text _versionLabel;

        [SerializeField]
        private GameObject _debugObj;

        #region Unity methods

        /// <summary>
        /// Hides the debug object on every load, after the base class setup has run.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            _debugObj.SetActive(false);
        }

        #endregion

        #region AbstractScene implementation

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            bool isSuccess = false;
            // The callback stores its result in a local flag that is read after the wait. On
            // failure the coroutine stops before any listener is attached, so the screen never
            // responds to taps.
            yield return SingletonBehaviour<ContentsDataManager>.Instance.GetCommonIfNull((bool suc) =>
                {
                    isSuccess = suc;
                });
            if (!isSuccess)
            {
                yield break;
            }

            _versionLabel.text = "Ver." + SolteDor.VCPlugin.GetAppliVersion();

            _tapScreenCollider.AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick,
                (_) =>
                {
                    SoundManager.SystemSE.Play(SystemSEType.ButtonDecide);
                    // Deactivating the collider at once keeps a second tap from playing the sound
                    // and firing the trigger again.
                    _tapScreenCollider.gameObject.SetActive(false);
                    _animator.SetTrigger("TapTrigger");
                });

            // This is assigned as the animation handler's end callback. It reads the tutorial step
            // at the moment it runs, not when the scene was entered.
            _animationEventHandler.endCallback = () =>
                {
                    switch ((TutorialStep)SingletonBehaviour<ContentsDataManager>.Instance.commonData.tutorial.step)
                    {
                        case TutorialStep.RegistName:
                            // The name-registration step only logs and sets no scene here, so it
                            // also ends up in the fade and home call below.
                            Debug.Log("Error : TutorialStep = " + (TutorialStep)SingletonBehaviour<ContentsDataManager>.Instance.commonData.tutorial.step);
                            break;
                        case TutorialStep.FirstGacha:
                            SceneTransitionManager.GotoScene(SceneType.GachaPlay, 2);
                            break;
                        case TutorialStep.PrologueStart_1_2_3:
                        case TutorialStep.PrologueStart_4_5:
                            var param = new Story.Main.StorySelectParam(1, 1, 1);
                            SceneTransitionManager.GotoScene(SceneType.StorySelect, param, TransitionType.BgChange);
                            break;
                        case TutorialStep.FriendGacha:
                            SceneTransitionManager.GotoScene(SceneType.GachaTop);
                            break;
                        // The other steps choose no scene here on purpose, so they reach the
                        // fade and the home API call.
                        case TutorialStep.Finished:
                            break;
                    }
                    // A null next scene means no case above called GotoScene. The fade then hands
                    // off to OnFadedScene for the home request.
                    if (SceneTransitionManager.nextScene == null)
                    {
                        SceneTransitionManager.ShowTransitionViewOnly(TransitionType.FadeWhite, true, OnFadedScene);
                    }
                };

            _supportButton.onClick.AddListener(() =>
                {
                    var popupObj = UpperViewManager.CreateAndShow("Prefabs/Top/TopSupportPopup", UpperViewMode.Modal, UpperViewLayer.Popup);
                    var popup = popupObj.GetComponent<TopSupportPopup>();
                    popup.Initialize();
                });
            _twitterButton.onClick.AddListener(() =>
                {
                    Application.OpenURL("https://mobile.twitter.com/sample_title_official");
                });
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();
            // Any custom URL scheme processing is awaited before the title voice starts.
            yield return new CustomUrlSchemeManager().ExecuteCustomUrlSchemeProcessIfNeeded();

            // ボイスの再生
            var voiceFileName = Quaritro.Model.MasterDataRepository.clientVoice.FindAll()
                .Where(v => v.category_type == CategoryType.title_call)
                .OrderBy(x => UnityEngine.Random.value).First().voice_file_name;

            // Ordering by Random.value makes a random pick among the title_call voices, and First
            // throws if there are none. Other voices are stopped (with 0.5 passed to StopAll)
            // before the chosen one plays.
            SoundManager.Voice.StopAll(0.5f);
            SoundManager.Voice.Play(voiceFileName);
        }

        #endregion

        private void OnFadedScene()
        {
            // NOTE: コルーチンから呼ばないとダメなので起動する
            StartCoroutine(OnFadedSceneImp());
        }
        private IEnumerator OnFadedSceneImp()
        {
            bool succeeded = false;

            HomeDto homeDto = null;
            // Both values come from the callback. A failed request ends the coroutine, so nothing
            // here navigates away from the title screen.
            yield return new HomeApi().ConnectAndWait((bool suc, HomeDto dto) =>
                {
                    succeeded = suc;
                    homeDto = dto;
                });
            if (!succeeded)
            {
                yield break;
            }

            // A non-empty login_bonus_list, for example one pending bonus, routes to the login
            // bonus scene; a null or empty list goes straight home. Either way homeDto is passed
            // on.
            if (homeDto.login_bonus_list != null && homeDto.login_bonus_list.Count > 0)
            {
                SceneTransitionManager.GotoScene(SceneType.LoginBonus, homeDto);
            }
            else
            {
                SceneTransitionManager.GotoScene(SceneType.Home, homeDto);
            }
        }
    }
}
