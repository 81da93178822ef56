/*
 * Runs the battle result scene: it takes the parameter set before the scene change, gets the
 * battle finish data, shows the leader card image, its comment and the stage background, then
 * hands the data to the exp, reward and fes point bonus controllers and plays the leader's voice.
 * OnEnterScene has to finish before OnAppearScene, because _dto is only set during entry. When the
 * first quest and battle guide is at its start step, entry downloads the guide images. A separate
 * coroutine then shows eight guide messages and a two-image popup, and reports the guide step to
 * the server.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Quest;
using Quaritro.Quest.Result;
using Quaritro.Tutorial;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using Quaritro.Guide;

namespace Quaritro.Battle.Result
{
    public class BattleResultController : SceneControllerBase
    {
        /// <summary>
        /// Cast from the transition manager's current parameter in Awake, and read again by
        /// BattleResultGotoStageSelect to choose the next scene.
        /// </summary>
        public BattleResultSceneParam SceneParam { get; private set; }

        [Header("Prefab")]
        [SerializeField] private TutorialPopup pfTutorialPopup;
        [Header("SubControllers")]
        [SerializeField] private BattleResultExpController ExpResultController;
        [SerializeField] private BattleResultRewardController ResultRewardController;
        [SerializeField] private BattleResultFesPointBonusController fesPointBonusController;

        [Header("Images")]
        [SerializeField] private RawImage charaImage;
        [SerializeField] private RawImage bgImage;
        [SerializeField] private Text charaComment;
        
        /// <summary>
        /// Filled with 1 to 5 to give the five guide pages, so loop index 0 yields the path ending
        /// in _1.png.
        /// </summary>
        private const string BattleResultGuideImagePathFormat = "/tutorial/body/Img_Tutorial_Battle_Result_{0}.png";
        
        /// <summary>
        /// Battle finish data for this visit. It comes from the scene parameter, or in the editor
        /// without a parameter, from a fresh finish request.
        /// </summary>
        private BattleFinishDto _dto;

        /// <summary>
        /// Speaker images for the guide, used by index 0 to 2 when the guide messages are built.
        /// </summary>
        private readonly string[] _tutorialCharaImageNames =
        {
            "tutorial/chara/tutorial_chara_nn00ac.png",
            "tutorial/chara/tutorial_chara_nn00ad.png",
            "tutorial/chara/tutorial_chara_nn00aa.png"
        };

        /// <summary>
        /// Runs before OnEnterScene. It registers the five guide pages so that a later download
        /// includes them, and starts loading the background named by the selected stage.
        /// </summary>
        private void Awake()
        {
            SceneParam = (BattleResultSceneParam) SceneTransitionManager.currentSceneParam;

            for (var i = 0; i < 5; i++)
            {
                TextureLoader.Default.RegisterDownloadInfo(string.Format(BattleResultGuideImagePathFormat, i + 1), ResourceDownloader.QueueType.Default);
            }            
            
            TextureLoader.Default.LoadOrDownload("/bg/body/" + SceneParam.selectStage.bg_file_name, bgImage);
        }

        public override IEnumerator OnEnterScene()
        {
            // Editor path for opening the scene directly. User data must be loaded before the
            // finish request, and any failure ends entry early.
            if (SceneParam == null && Application.isEditor)
            {
                // 開発中のリザルト画面起動用
                var isSuccess = false;
                yield return SingletonBehaviour<ContentsDataManager>.Instance.RequestUserDataIfNull(suc => isSuccess = suc);
                if (!isSuccess)
                {
                    yield break;
                }
                var api = new BattleFinishApi(new BattleFinishPostParameter());
                var success = false;
                yield return api.ConnectAndWait<BattleFinishDto>((suc, dto) =>
                {
                    success = suc;
                    _dto = dto;
                });
                if (!success || _dto is null)
                {
                    yield break;
                }
            }
            else
            {
                // Without finish data there is nothing to show, so entry stops here.
                if (SceneParam.finishDto is null)
                {
                    yield break;
                }

                _dto = SceneParam.finishDto;
                
                var _cardFullInfo = new CardFullLoadInfo(SceneParam.leader.m_card_id, SceneParam.leader.display_limit_break_flag, CardFullImageType.full_length);
                // The download is awaited before TextureLoader.CardFull.Load, so the leader's full
                // image is ready when it is assigned and laid out.
                yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, queueType: ResourceDownloader.QueueType.Default);
                TextureLoader.CardFull.Load(_cardFullInfo, charaImage);
                
                charaComment.text = SceneParam.voice.comment;

                CardFullLayoutUtil.SetLayoutUIRoot(_cardFullInfo.id, _cardFullInfo.limitBreakFlag, charaImage.transform, CardFullLayoutUtil.LayoutType.Body, CardFullLayoutUtil.FaceScaleType.Adjust);
            }

            // Guide assets are fetched only at the start step. The five pages, three speakers and
            // two popup images all have to be downloaded here, because the guide coroutine loads
            // them without waiting.
            if (ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle) == (int) GuideStep.Start)
            {
                for (var i = 0; i < 5; i++)
                {
                    TextureLoader.Default.RegisterDownloadInfo(string.Format(BattleResultGuideImagePathFormat, i + 1), ResourceDownloader.QueueType.Default);
                }

                foreach (var sprite in _tutorialCharaImageNames)
                {
                    TextureLoader.Default.RegisterDownloadInfo(sprite, ResourceDownloader.QueueType.Default);
                }

                TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_Battle_1.png");
                TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_Battle_2.png");
                
                yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
            }
            
            // Started rather than yielded, so entry completes and the scene appears while the
            // guide runs its own delay.
            StartCoroutine(CoShowBattleGuideIfNeeded());
        }



        /// <summary>
        /// Initializes the sub controllers before firing the animator's GoNext trigger, then plays
        /// the voice file named in the scene parameter.
        /// </summary>
        public override IEnumerator OnAppearScene()
        {
            ExpResultController.Initialize(_dto);
            ResultRewardController.Initialize(_dto, this);
            fesPointBonusController.Initialize(_dto);

            GetComponent<Animator>().SetTrigger(@"GoNext");

            SoundManager.Voice.Play(SceneParam.voice.voice_file_name, 0f);

            yield break;
        }

        /// <summary>
        /// If the guide is still running when the scene is left, it is ended and its objects are
        /// destroyed, so no overlay outlives the scene.
        /// </summary>
        public override IEnumerator OnExitScene()
        {
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }
        
        /// <summary>
        /// Checks the step again and waits 1.2 seconds after entry. It then shows guide texts 10 to
        /// 17, with pages 1 to 5 on messages 12 to 16 and the speaker rotating among the three
        /// images.
        /// </summary>
        private IEnumerator CoShowBattleGuideIfNeeded()
        {
            Debug.LogWarning("政府要請ガイド");
            Debug.LogWarning("現ガイド番号: " + ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle));
            if (ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle) != (int) GuideStep.Start)
            {
                yield break;
            }
            
            yield return new WaitForSeconds(1.2f);
            
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();

            var guideTextures = new Texture[5];
            
            for (var i = 0; i < 5; i++)
            {
                guideTextures[i] = TextureLoader.Default.Load(string.Format(BattleResultGuideImagePathFormat,  i + 1));
            }

            var charaTex = new List<Texture2D>();
            foreach (var imagePath in _tutorialCharaImageNames)
            {
                charaTex.Add(TextureLoader.Default.Load(imagePath));
            }
            
            yield return TutorialManager.ShowMessageAndWait(
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_10"), Vector2.zero, null, charaTex[0]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_11"), Vector2.zero, null, charaTex[1]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_12"), Vector2.zero, guideTextures[0], charaTex[2]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_13"), Vector2.zero, guideTextures[1], charaTex[0]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_14"), Vector2.zero, guideTextures[2], charaTex[2]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_15"), Vector2.zero, guideTextures[3], charaTex[0]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_16"), Vector2.zero, guideTextures[4], charaTex[2]),
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_17"), Vector2.zero, null, charaTex[0])
            );
            
            yield return TutorialManager.HideMessageAndWait();
            TutorialManager.HideOverlay();
            yield return TutorialManager.EndTutorialAndWait();
            
            // The popup is shown and its close button is wired, but the coroutine does not wait
            // for the popup to close before reporting the step.
            var popup = UpperViewManager.CreateAndShow(pfTutorialPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
            
            var popupDataList = new List<TutorialPopupData>()
            {
                new ("Img_Tutorial_Popup_Battle_1.png"),
                new ("Img_Tutorial_Popup_Battle_2.png"),
            };
            
            popup.tutorialPopupListerView.SetItemList(popupDataList);
            popup.onTapCloseButton.AddListener(() =>
            {
                UpperViewManager.HideAndDestroy(popup.gameObject);
            });
            
            // guide_status is indexed by the guide type value minus one, so a type value of 1
            // would read element 0.
            bool succeeded = false;
            // Sends the guide's current stored step and its guide type, as ProceedGuideStep does.
            var api = new GuideStepApi(ContentsDataManager.Instance.UserData.guide_status[(int)GuideType.FirstQuestAndBattle - 1], (int)GuideType.FirstQuestAndBattle);
            yield return api.ConnectAndWait<BaseDto>((suc, d) => { succeeded = suc; });
            // On failure the local step is left as it was; only a successful request sets it to
            // NotStart.
            if (!succeeded)
            {
                yield break;
            }
            ContentsDataManager.Instance.UserData.guide_status[(int)GuideType.FirstQuestAndBattle - 1] = (int)(GuideStep.NotStart);
        }
    }
}
