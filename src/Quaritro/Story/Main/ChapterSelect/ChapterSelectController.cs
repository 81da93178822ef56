/*
 * Builds the main story chapter screen from up to two stages: the first stage's routes become the
 * first half and the second stage's routes the latter half, both placed in a single ChapterSetData
 * item for the lister view. It then refreshes the scene navigator and, depending on the guide
 * flag, either runs the first-story tutorial or plays the latter-half unlock effect. The
 * latter-half route list is kept in _afterStage, which the coroutines read after Initialize
 * returns. After playing, the effect clears the routes' effect flags locally and reports their ids
 * to the read effect API.
 */
using Quaritro.Guide;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Story.Main;
using Quaritro.Tutorial;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Main.ChapterSelect
{
    public class ChapterSelectController : MonoBehaviour
    {
        [SerializeField]
        private Carousel Carousel;
        [SerializeField]
        private ChapterSetListerView ChapterSetListerView;
        [SerializeField]
        private GameObject _pfLatterHalfUnlockEffect;

        private string _tutorialImagePath = "/tutorial/body/Img_Tutorial_Story5.png";
        /// <summary>
        /// Latter-half routes from the last Initialize, or null when fewer than two stages came in.
        /// </summary>
        private List<StoryRouteMainDto> _afterStage;

        public void Initialize(List<StoryStageDto> stageList, System.Action<List<StoryRouteMainDto>, StoryRouteMainDto> onSelect)
        {
            if (stageList == null)
            {
                return;
            }

            // Stages beyond the second are ignored, and an empty list yields two null halves.
            StoryStageDto beforeStage = stageList.Count > 0 ? stageList[0] : null;
            StoryStageDto afterStage = stageList.Count > 1 ? stageList[1] : null;

            List<StoryRouteMainDto> beforeStageRouteList = new List<StoryRouteMainDto>();
            List<StoryRouteMainDto> afterStageRouteList = new List<StoryRouteMainDto>();

            beforeStageRouteList = beforeStage != null ? beforeStage.route_list : null;
            afterStageRouteList = _afterStage = afterStage != null ? afterStage.route_list : null;

            List<ChapterSetData> datas = new List<ChapterSetData>();
            // Only one set item is built, so the lister shows a single cell holding both halves.
            datas.Add(new ChapterSetData { BeforeStage = beforeStageRouteList, AfterStage = afterStageRouteList, OnSelect = onSelect });

            ChapterSetListerView.SetItemList(datas);

            StorySelectSceneController.Instance.RefreshNavigator();

            // チュートリアル中は後半解放演出しない（チュートリアル中に前半をクリアしてもここに来る）
            if (ContentsDataManager.Instance.UserData.common.is_guide)
            {
                StartCoroutine(ShowTutorialReleaseLatterStageIfNeed());
            }
            // チュートリアル終了後
            else if (NeedsEffectRelasingLatterHalfRoute())
            {
                StartCoroutine(PlayEffectRelasingLatterHalfRoute());
            }

        }

        /// <summary>
        /// Does anything only at step 1 of the FirstStory guide. It downloads two tutorial
        /// characters, shows the overlay, makes sure the tutorial image is downloaded before
        /// loading it, and plays three messages. It then advances the guide step on the server and
        /// ends the tutorial before any unlock effect plays.
        /// </summary>
        private IEnumerator ShowTutorialReleaseLatterStageIfNeed()
        {
            // もし後半解放タイミングのチュートリアルではなければ何もしない
            if (ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.FirstStory) != 1)
            {
                yield break;
            }

            TutorialUtility.RegisterDownloadTutorialChara(new TutorialChara[] { TutorialChara.nn00aa, TutorialChara.nn00ac });
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);

            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            // 画像がダウンロードされていない事への対策
            TextureLoader.Default.RegisterDownloadInfo(_tutorialImagePath, ResourceDownloader.QueueType.Default);
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, null,  ResourceDownloader.QueueType.Default);
            Texture2D tutorialTexture = TextureLoader.Default.Load(_tutorialImagePath);
            yield return TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo[]
                {
                    new TutorialMessageInfo(ExternalTextController.Instance.GetText("story_guide_message_1"), Vector2.zero, null, TutorialChara.nn00aa),
                    new TutorialMessageInfo(ExternalTextController.Instance.GetText("story_guide_message_2"), Vector2.zero, tutorialTexture, TutorialChara.nn00ac),
                    new TutorialMessageInfo(ExternalTextController.Instance.GetText("story_guide_message_3"), Vector2.zero, null, TutorialChara.nn00aa)
                }
            );
            TutorialManager.HideMessage();

            // ガイドAPIを呼び出す
            yield return ContentsDataManager.Instance.UserData.ProceedGuideStep(GuideType.FirstStory);
            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();

            // Here any released latter-half route is enough to start the effect; the effect itself
            // plays once per route flagged with is_release_effect, so with none flagged it plays
            // zero times.
            if (_afterStage != null && _afterStage.Exists(dto => dto.release_flag))
            {
                yield return PlayEffectRelasingLatterHalfRoute();
            }
        }

        private IEnumerator PlayEffectRelasingLatterHalfRoute()
        {
            // One two-second effect per flagged route, released or not; three flagged routes take
            // six seconds in all.
            int playCount = _afterStage.Count(dto => dto.is_release_effect);
            for (int i = 0; i < playCount; i++)
            {
                GameObject effect = Instantiate(_pfLatterHalfUnlockEffect, StorySelectSceneController.Instance.transform);
                yield return new WaitForSeconds(2.0f);
                Destroy(effect);
            }

            // 演出終了後、全ストーリーをAPIを呼んで既読にする
            List<StoryRouteMainDto> playedEffectRouteList = _afterStage.FindAll(route => route.release_flag && route.is_release_effect);
            playedEffectRouteList.ForEach(route => route.is_release_effect = false);
            new StoryMainReadEffectApi(playedEffectRouteList.Select(route => route.m_story_route_id).ToList())
                    .Connect<StoryMainReadEffectDto>((suc, dto) => {});
        }

        private bool NeedsEffectRelasingLatterHalfRoute()
        {
            // True when at least one latter-half route is released and still flagged for the
            // unlock effect.
            return _afterStage != null && _afterStage.Exists(route => route.release_flag && route.is_release_effect);
        }
    }
}
