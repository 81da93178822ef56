/*
 * Scene controller for a gacha play. OnEnterScene calls the gacha/play API with the gacha id from
 * the scene parameter. It then queues card images and sound effects for download and initialises
 * the effect controller with the response. Screen taps and the skip button are routed to the
 * effect controller according to its current phase. The controller's phase changes in turn drive
 * the skip button, the next icon and the move to the result scene. The full response is handed on
 * to the result scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UniRx;
using UnityEngine.EventSystems;
using RALDATOR.ResourceLoader;
using Quaritro.Tutorial;
using System.Linq;

namespace Quaritro.Card.Gacha
{
    public class GachaPlayController : SceneControllerBase
    {

        [SerializeField]
        private GachaEffectController _effectController;

        [SerializeField]
        private Button _skipButton;

        [SerializeField]
        private GameObject _nextIcon;

        [SerializeField]
        private GraphicCollider _screenCollider;

        private GachaPlayApiDto _dto;

        /// <summary>
        /// True during the first gacha tutorial step. It hides the skip button and is passed to the
        /// effect as isTutorial.
        /// </summary>
        private bool _firstFreeGacha;


        /// <summary>
        /// Sound effects downloaded before the effect starts, so the Animator's SE calls and the
        /// skip sound can play at once.
        /// </summary>
        private readonly string[] _seFileList = {
                "se_701",
                "se_702",
                "se_703",
                "se_704",
                "se_705",
                "se_706",
                "se_707",
                "se_708",
                "se_709a",
                "se_709b",
                "se_710",
                "se_804",
        };

        private void Awake()
        {
            base.Awake();
            // AddTo ties the subscription to this component's lifetime, so it is disposed when the
            // component is destroyed.
            _effectController.phase.Subscribe(phase =>
            {
                Debug.Log("Phase Changed:" + phase);
                switch (phase)
                {

                    case GachaEffectController.Phase.Result:
                        // Reference comparison works because the effect controller keeps the same
                        // list instance as _dto.drop_list. Once the last card is shown, skipping
                        // has nothing left to skip to.
                        if(_effectController.GetCurrentCharaData() == _dto.drop_list.Last())
                        {
                            _skipButton.gameObject.SetActive(false);
                        }

                        break;
                    case GachaEffectController.Phase.Finish:
                        _skipButton.gameObject.SetActive(false);
                        _nextIcon.SetActive(true);
                        break;
                    case GachaEffectController.Phase.Exit:
                        GotoResult();
                        break;
                    default:
                        break;
                }
            }).AddTo(this);

            // Jumps to the next SSR-or-higher card, or exits if there is none.
            _skipButton.onClick.AddListener(() =>
            {
                _effectController.SkipToSSROrFinish();
            });

            // Each tap advances the effect by one step based on its current phase. Taps during
            // Exit and None do nothing.
            _screenCollider.AddEventListener(EventTriggerType.PointerClick, _ =>
            {
                Debug.Log("Screen Collider Clicked:" + _effectController.phase.Value);
                switch (_effectController.phase.Value)
                {
                    case GachaEffectController.Phase.Ready:
                        _effectController.PlayStartAnimation();
                        break;
                    case GachaEffectController.Phase.Start:
                        _effectController.PlayGetViewAnimation();
                        break;
                    case GachaEffectController.Phase.GetView:
                        _effectController.PlayResultAnimation();
                        break;
                    case GachaEffectController.Phase.Result:
                        var carddata = _effectController.GetCurrentCharaData();
                        // A tap cuts a card's detail short only below SSR. SSR-or-higher reveals
                        // ignore taps and must play out.
                        if (carddata != null && !GachaPlaySceneUtil.IsSSROrHigher(carddata.rarity))
                        {
                            _effectController.SkipToFinishCurrentChara();
                        }
                        break;
                    case GachaEffectController.Phase.ResultWait:
                        _effectController.PlayDetailTransitionAnimation();
                        break;
                    case GachaEffectController.Phase.Finish:
                        // Disabling the collider first keeps a second tap from triggering another
                        // scene change.
                        _screenCollider.gameObject.SetActive(false);
                        GotoResult();
                        break;
                    default:
                        break;
                }
            });
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // Taps stay off until OnAppearScene, because the effect controller is not initialised
            // before the API response and downloads.
            _screenCollider.gameObject.SetActive(false);
            _firstFreeGacha = TutorialUtility.IsTutorial(TutorialStep.FirstGacha);
            _skipButton.gameObject.SetActive(!_firstFreeGacha);

            object sceneData = SceneTransitionManager.currentSceneParam;

            var succeeded = false;
            // The scene parameter is expected to be the boxed gacha id.
            var gachaId = (int)sceneData;
            yield return new GachaPlayApi(gachaId).ConnectAndWait<GachaPlayApiDto>((suc, dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });

            // On failure the effect stays unstarted and the collider stays off, so the scene does
            // not advance.
            if (!succeeded)
            {
                yield break;
            }

            // DL先を指定
            yield return RegisterDownloadInfo();
            // Activated only after downloads finish, so the first reveal finds its images and
            // sounds.
            _effectController.gameObject.SetActive(true);
            _effectController.Init(_dto, _firstFreeGacha);
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();
            SoundManager.BGM.Play("bgm13");
            // This is the point where taps start reaching the effect.
            _screenCollider.gameObject.SetActive(true);
        }

        private IEnumerator RegisterDownloadInfo()
        {
            //　立ち絵とサムネ
            if (_dto == null || _dto.drop_list == null || _dto.drop_list.Count == 0)
            {
                yield break;
            }

            // Each drop needs its full-length art for the detail view and a rectangular thumbnail,
            // both chosen by its limit break display flag.
            foreach (var d in _dto.drop_list)
            {
                TextureLoader.CardFull.RegisterDownloadInfo(new CardFullLoadInfo(d.m_card_id, d.display_limit_break_flag, CardFullImageType.full_length), ResourceDownloader.QueueType.Default);
                TextureLoader.CardThumb.RegisterDownloadInfo(new CardLoadInfo(d.m_card_id, d.display_limit_break_flag, CardImageType.thumb_rectangle), ResourceDownloader.QueueType.Default);
            }

            foreach (var se in _seFileList)
            {
                AudioClipLoader.SE.RegisterDownloadInfo(se);
            }

            // Downloads everything queued above and waits, showing the default loading view.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
        }

        private void GotoResult()
        {
            // Passes the whole response on so the result scene can show the drops and popups.
            SceneTransitionManager.GotoScene(SceneType.GachaResult, _dto, TransitionType.BgChange);
        }
    }
}
