/*
 * Runs the main-story part of the story select screen by switching between three canvas groups:
 * the season list, the chapter list and the route list. Each switch is a DOTween fade of FadeTime
 * seconds. The current display and the return display are mirrored into
 * StorySelectSceneController.Instance. Initialize starts CoInitialize, which hooks the season list
 * to OnSelectSeason and, if the scene was entered with a main-tab StorySelectParam, reopens the
 * saved route directly. A season leads to OnSelectChapter through the chapter list, or straight to
 * the route list when it has a single stage. Tutorial coroutines guide taps using fixed canvas
 * positions, and PlayPrologueTutorial waits for _completedInitialize before delegating to the
 * route controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Story.Main.ChapterSelect;
using Quaritro.Story.Main.StorySelect;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Main
{
    public class StoryMainSelectController : StoryPartSelectControllerBase
    {
        [SerializeField] private PopupUtil pfPopupUtil;

        [Header("GameObjects")] [SerializeField]
        private CanvasGroup SeasonSelect;

        [SerializeField] private CanvasGroup ChapterSelect;
        [SerializeField] private CanvasGroup StorySelect;

        [Header("ItemListerView")]
        [SerializeField]
        private ChapterSetListerView ChapterSetListerView;

        [SerializeField] private Main.StorySelect.RouteListerView RouteListerView;

        [Header("Popup")] [SerializeField] private Tutorial.TutorialPopup TutorialPopup;

        private StoryPartMainDto Dto;

        /// <summary>
        /// Starts at Season; CoInitialize assigns it back through CurrentDisplay so the scene
        /// controller receives the initial value too.
        /// </summary>
        private StorySelectSceneController.DisplayStatus _currentDisplay =
            StorySelectSceneController.DisplayStatus.Season;

        private NavigationController _navigator;

        private const float FadeTime = 0.3f;

        private StorySelectSceneController.DisplayStatus _returnStatus;

        /// <summary>
        /// Write-only: each assignment updates the local field and
        /// StorySelectSceneController.Instance.ReturnStatus together, so the two stay equal for
        /// every write made here.
        /// </summary>
        public StorySelectSceneController.DisplayStatus ReturnStatus
        {
            set => StorySelectSceneController.Instance.ReturnStatus = _returnStatus = value;
        }

        public StorySelectSceneController.DisplayStatus CurrentDisplay
        {
            set => StorySelectSceneController.Instance.CurrentDisplay = _currentDisplay = value;
        }

        StorySeasonListController SeasonListController;
        /// <summary>
        /// Assigned only when the story tutorial step is pending; PlayStoryTutorial dereferences it
        /// without a null check.
        /// </summary>
        Button AkatsukiBtn;

        private const int MainStoryReleaseStep = 60;
        /// <summary>
        /// Step number reported through TutorialStepApi at the end of PlayTutorialSummary; scene
        /// change happens only if that call succeeds.
        /// </summary>
        private const int TutorialSummayStep = 70;
        private bool _completeShowPopupFlag;
        private bool _completeHidePopupFlag;

        /// <summary>
        /// Invoked with the route id each time the route list is shown from OnSelectSeason or
        /// OnSelectChapter; the restore path in CoInitialize does not invoke it.
        /// </summary>
        public Action<int> onShowStorySelect { private get; set; }

        /// <summary>
        /// Null when the chosen series has exactly one stage, in which case DisplayChapterSelect
        /// shows the chapter list without re-initializing it.
        /// </summary>
        private StorySeriesDto SelectSeries;

        /// <summary>
        /// Set at the end of CoInitialize; PlayPrologueTutorial waits on it before touching the
        /// route controller.
        /// </summary>
        private bool _completedInitialize = false;

        private bool _chapterDrawn = false;
        private bool _episodeDrawn = false;
        private Button _chapterButton;
        private Button _episodeButton;

        public override void Initialize(StoryPartDtoBase dto)
        {
            // Direct cast, so a DTO of another part type throws InvalidCastException here.
            Dto = (StoryPartMainDto) dto;

            // CoInitialize has no yield before its final yield break, so its whole body runs
            // inside this StartCoroutine call and _completedInitialize is already true on return.
            StartCoroutine(CoInitialize(Dto));
        }

        public IEnumerator CoInitialize(StoryPartMainDto dto)
        {
            // Reads the Dto field rather than the dto argument; they match when called from
            // Initialize.
            SeasonListController = SeasonSelect.gameObject.GetComponent<StorySeasonListController>();
            SeasonListController.Initialize(Dto.series_list.Select(s => (IStorySeries) s).ToList(),
                OnSelectSeason);

            // Re-assigning the current values pushes them into the scene controller singleton
            // before any restore below changes them.
            CurrentDisplay = _currentDisplay;
            ReturnStatus = _returnStatus;

            // シーン遷移パラメーターがある場合は設定
            if (SceneTransitionManager.currentSceneParam != null &&
                SceneTransitionManager.currentSceneParam is StorySelectParam)
            {
                // Only a parameter for the main tab restores state here; parameters for other tabs
                // are ignored.
                if (((StorySelectParam) SceneTransitionManager.currentSceneParam).currentTab ==
                    StoryPartCategory.main)
                {
                    // Switches canvases instantly, with no fade, so the route list is visible on
                    // the first frame.
                    SeasonSelect.gameObject.SetActive(false);
                    SeasonSelect.alpha = 0f;

                    ChapterSelect.gameObject.SetActive(false);
                    StorySelect.gameObject.SetActive(true);
                    StorySelect.alpha = 1f;


                    var paramData = (StorySelectParam) SceneTransitionManager.currentSceneParam;
                    // Find returns null when no id matches; a missing series or stage then throws
                    // on the next line, while a missing route stays null and is handled below.
                    var series = Dto.series_list.Find(s => s.m_story_series_id == paramData.seriesId);
                    var stage = series.stage_list.Find(s => s.m_story_stage_id == paramData.stageId);
                    var route = stage.route_list.Find(r => r.m_story_route_id == paramData.routeId);

                    // A one-stage series never shows the chapter list, so back leads to Season;
                    // for example, a series with 3 stages sets return to Chapter and keeps
                    // SelectSeries so the chapter list can be rebuilt.
                    if (series.stage_list.Count == 1)
                    {
                        ReturnStatus = StorySelectSceneController.DisplayStatus.Season;
                        SelectSeries = null;
                    }
                    else
                    {
                        ReturnStatus = StorySelectSceneController.DisplayStatus.Chapter;
                        SelectSeries = series;
                    }

                    CurrentDisplay = StorySelectSceneController.DisplayStatus.Story;

                    // Only released routes are listed, but the saved route is passed even if it is
                    // locked.
                    var routeDtoList = stage.route_list.Where(r => r.release_flag).Select(mainDto => (StoryRouteDtoBase) mainDto).ToList();
                    var storyController = StorySelect.gameObject.GetComponent<StoryRouteController>();
                    storyController.Initialize(routeDtoList, route);
                    // A locked saved route falls back to the chapter list and shows its release
                    // conditions; with a null route and no released routes it also falls back to
                    // the chapter list.
                    if (route != null && !route.release_flag)
                    {
                        // With SelectSeries null (one-stage series) the chapter list is shown
                        // without being re-initialized with stages.
                        DisplayChapterSelect();
                        pfPopupUtil.ShowReleaseConditionPopup(route);
                    }
                    else if (routeDtoList.Count == 0)
                    {
                        DisplayChapterSelect();
                    }
                }
            }

            // チュートリアル中か判別
            if (NeedsStoryTutorial())
            {
                // チュートリアル進行時に使用する
                AkatsukiBtn = SeasonListController.AkatsukiBtn;
            }

            // Set only after any restore above, so waiters see the final display state.
            _completedInitialize = true;
            yield break;
        }

        StoryRouteController _routeController;

        public IEnumerator PlayPrologueTutorial()
        {
            // Prevents reading Dto or the restored route list before CoInitialize finishes.
            yield return new WaitUntil(() => _completedInitialize);

            var storySelectController = StorySelect.gameObject.GetComponent<StoryRouteController>();
            // Without a scene parameter, the route list is forced to series 1, stage 1, route 1,
            // so the prologue has a known target.
            if (SceneTransitionManager.currentSceneParam == null)
            {
                // チュートリアル用にシーリア：akatsukiになるようにする
                SeasonSelect.gameObject.SetActive(false);
                SeasonSelect.alpha = 0f;

                ChapterSelect.gameObject.SetActive(false);
                StorySelect.gameObject.SetActive(true);
                StorySelect.alpha = 1f;

                var series = Dto.series_list.Find(s => s.m_story_series_id == 1);
                var stage = series.stage_list.Find(s => s.m_story_stage_id == 1);
                var route = stage.route_list.Find(r => r.m_story_route_id == 1);

                ReturnStatus = StorySelectSceneController.DisplayStatus.Season;
                CurrentDisplay = StorySelectSceneController.DisplayStatus.Story;
                SelectSeries = null;
                storySelectController.Initialize(stage.route_list.FindAll(r => r.release_flag)
                    .Select(mainDto => (StoryRouteDtoBase) mainDto).ToList(), route);
            }

            // The enumerator is kept in a field and yielded so the route controller's prologue
            // runs as a nested coroutine and this method ends with it.
            _routeController = storySelectController;
            _prologueTutorial = _routeController.PlayPrologueTutorial();
            yield return _prologueTutorial;
        }

        public IEnumerator PlayStoryTutorial()
        {
            // Begins the tutorial overlay before message images start loading.
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            // メッセージ画像の読み込みを開始しておく
            List<Texture> tutorialTextures = new List<Texture>();
            // Loads Img_Tutorial_Story1 and Img_Tutorial_Story2; index 0 and 1 are used by the
            // first and third messages.
            for (int i = 1; i <= 2; i++)
            {
                tutorialTextures.Add(RALDATOR.ResourceLoader.TextureLoader.Default
                    .Load(string.Format("/tutorial/body/Img_Tutorial_Story{0}.png", i)));
            }

            yield return Tutorial.TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_story_message1"),
                    Vector2.zero, tutorialTextures[0], Tutorial.TutorialChara.nn00aa, false),
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_story_message2"),
                    Vector2.zero, null, Tutorial.TutorialChara.nn00ac, false),
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_story_message3"),
                    Vector2.zero, tutorialTextures[1], Tutorial.TutorialChara.nn00aa, false));

            TutorialManager.HideMessage();
            yield return new WaitForSeconds(0.5f);

            // AKATSUKIシリーズをクリックしてもらう
            {
                // Relies on AkatsukiBtn set in CoInitialize while the story tutorial step is
                // pending.
                var switchToChapterBtn = AkatsukiBtn;
                Vector2 posAkatsuki =
                    TransformUtil.GetRelativePositionFromCanvas(switchToChapterBtn.transform);
                Vector2 sizeAkatsuki = switchToChapterBtn.GetComponent<RectTransform>().sizeDelta;
                // Pads the focus frame 80 wide and 60 high around the button, so the highlight
                // does not clip its edges.
                sizeAkatsuki.x += 80f;
                sizeAkatsuki.y += 60f;

                TutorialManager.ShowFocus(posAkatsuki, sizeAkatsuki, TutorialFocusShape.Rectangle, false);
                // Places the arrow at the frame's left edge, 10 units lower; with the button at
                // (0, 0) and padded size (380, 160) the arrow sits at (-190, -10).
                TutorialManager.ShowArrow(posAkatsuki - new Vector2(sizeAkatsuki.x * 0.5f, 10f),
                    TutorialArrowDirection.Right);
                TutorialManager.LiftUpObject(switchToChapterBtn.gameObject, true);
                // AKASTUKIボタンが押されるまで待つ
                yield return switchToChapterBtn.OnClickAsObservable().First().ToYieldInstruction();
                TutorialManager.LiftDownObject(switchToChapterBtn.gameObject);
            }

            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            TutorialManager.HideMessage();
            yield return new WaitForSeconds(0.5f);

            // 最初のチュートリアルのみチャプターを選択してもらう
            {
                // Takes the first-half chapter object from whichever chapter set is centered in
                // the carousel.
                var akatsukiBeforeHalfObj = ChapterSetListerView.GetCenteredCell().GetBeforeHalfChapterObject();

                // Fixed canvas coordinates for the first chapter area, not derived from the
                // object's transform.
                Vector2 firstChapterPosition = new Vector2(-364f, -44f);
                Vector2 firstChapterAreaSize = new Vector2(420f, 610f);
                TutorialManager.ShowFocus(firstChapterPosition, firstChapterAreaSize, TutorialFocusShape.Rectangle,
                    false);
                TutorialManager.ShowArrow(new Vector2(-160f, -76f), TutorialArrowDirection.Left);
                TutorialManager.LiftUpObject(akatsukiBeforeHalfObj);
                _chapterButton = akatsukiBeforeHalfObj.GetComponent<Button>();
                yield return _chapterButton.OnClickAsObservable().First().ToYieldInstruction();
                TutorialManager.LiftDownObject(akatsukiBeforeHalfObj);
            }

            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            yield return new WaitForSeconds(0.5f);
            // The route list is expected to be drawn by now because the chapter click above opened
            // it.
            var akatsukiStorySelect = RouteListerView.GetCenteredCell();
            var akatsukiFirstStoryCell = akatsukiStorySelect.GetFirstStoryCell();
            {
                // ここまでにすでに選択する選択物が出力されている
                var akatsukiFirstStoryPosition = new Vector2(68f, 130);
                var akatsukiFirstStoryAreaSize = new Vector2(610f, 150);
                // Builds the tap rect from the center with y offset upward by half height; center
                // (68, 130) and size (610, 150) give x -237, y 205, width 610, height 150.
                var tapEnabledRect = new Rect(akatsukiFirstStoryPosition.x - (akatsukiFirstStoryAreaSize.x * 0.5f),
                    akatsukiFirstStoryPosition.y + (akatsukiFirstStoryAreaSize.y * 0.5f),
                    akatsukiFirstStoryAreaSize.x, akatsukiFirstStoryAreaSize.y);
                TutorialManager.ShowFocus(akatsukiFirstStoryPosition,
                    akatsukiFirstStoryAreaSize, TutorialFocusShape.Rectangle, false);

                // Restricts taps to that rect until ClearTapEnabledRect below.
                TutorialManager.SetTapEnabledRect(tapEnabledRect);
            }

            TutorialManager.ShowArrow(new Vector2(-210f, 138f), TutorialArrowDirection.Right);
            akatsukiStorySelect.ScrollInvalid();

            _episodeButton = akatsukiFirstStoryCell.GetComponent<Button>();
            yield return _episodeButton.OnClickAsObservable().First().ToYieldInstruction();

            TutorialManager.HideFocus(false);
            TutorialManager.ClearTapEnabledRect();
            TutorialManager.HideArrow();
            // The confirm popup is created after the click, so its Yes button is read only once it
            // exists.
            yield return new WaitUntil(() => akatsukiFirstStoryCell.IsPopupCreated());

            _confirmPopup = akatsukiFirstStoryCell.GetStoryReleasePopup();
            var storyReleaseButtonObj = _confirmPopup.YesButton.gameObject;
            var storyReleaseButtonPos =
                TransformUtil.GetRelativePositionFromCanvas(storyReleaseButtonObj.transform);
            Vector2 storyReleaseButtonSizeDelta =
                storyReleaseButtonObj.GetComponent<RectTransform>().sizeDelta;
            // Pads the Yes button highlight by 40 wide and 20 high.
            storyReleaseButtonSizeDelta.x += 40f;
            storyReleaseButtonSizeDelta.y += 20f;

            TutorialManager.ShowFocus(storyReleaseButtonPos, storyReleaseButtonSizeDelta,
                TutorialFocusShape.Rectangle, false);

            // Arrow sits 20 units left of the padded frame's left edge and 10 lower, pointing
            // right at the button.
            TutorialManager.ShowArrow(
                storyReleaseButtonPos + new Vector2(-storyReleaseButtonSizeDelta.x * 0.5f - 20, -10),
                TutorialArrowDirection.Right);

            TutorialManager.LiftUpObject(storyReleaseButtonObj);
            yield return _confirmPopup.YesButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            TutorialManager.LiftDownObject(storyReleaseButtonObj);

            yield return new WaitForSeconds(0.5f);

            TutorialManager.HideOverlay();
            yield return new WaitForSeconds(0.2f);
            // Waits for the tutorial to end before DestroyAll removes its objects.
            yield return TutorialManager.EndTutorialAndWait();

            TutorialManager.DestroyAll();
        }

        public IEnumerator PlayTutorialSummary()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            // メッセージ画像の読み込みを開始しておく
            List<Texture> tutorialTextures = new List<Texture>();
            // Loads Img_Tutorial_Story3 and Img_Tutorial_Story4 for the summary messages.
            for (int i = 3; i <= 4; i++)
            {
                tutorialTextures.Add(RALDATOR.ResourceLoader.TextureLoader.Default
                    .Load(string.Format("/tutorial/body/Img_Tutorial_Story{0}.png", i)));
            }

            yield return Tutorial.TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message1"),
                    Vector2.zero, null, Tutorial.TutorialChara.nn00ad, false),
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message2"),
                    Vector2.zero, tutorialTextures[0], Tutorial.TutorialChara.nn00af, false),
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message3"),
                    Vector2.zero, null, Tutorial.TutorialChara.nn00aa, false),
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message4"),
                    Vector2.zero, null, Tutorial.TutorialChara.nn00ac, false));
            TutorialManager.HideMessage();

            // Looked up at runtime because the navigation menu is not a serialized reference of
            // this class.
            _menuController = FindObjectOfType<NaviMenuController>();

            // メニューボタンをクリックしてもらう
            yield return Tutorial.TutorialUtility.WaitForButtonClick(_menuController.OpenButton,
                TutorialFocusShape.Rectangle, TutorialArrowDirection.Right);

            // Waits for the menu open animation so the Home button is focused at its final
            // position.
            yield return new WaitWhile(() => _menuController.IsAnimating);

            // HOMEボタンをクリックしてもらう(プロローグチュートリアルクリア)
            _menuController.HomeButton.onClick.RemoveAllListeners();
            // The Home button's listeners were just cleared, so this click triggers only the step
            // report below; the move to Home happens only after that call succeeds.
            yield return Tutorial.TutorialUtility.WaitForButtonClick(
                _menuController.HomeButton, TutorialFocusShape.Rectangle, TutorialArrowDirection.Right, true);

            bool succeeded = false;
            // The callback records only the success flag; the returned DTO is not read.
            yield return new Tutorial.TutorialStepApi(TutorialSummayStep).ConnectAndWait<BaseDto>(
                (suc, result) =>
                {
                    succeeded = suc;
                });

            // On failure the coroutine stops, leaving the player on this screen with the tutorial
            // step unreported.
            if (!succeeded)
            {
                yield break;
            }

            // Reports tutorial completion to Adjust, then fades to the Home scene.
            AdjustSettings.TrackEventTutorialEnd();
            SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
        }

        #region チュートリアル関連処理

        /// <summary>
        /// True while the chara story select step is the current tutorial step; controls whether
        /// AkatsukiBtn is captured.
        /// </summary>
        private bool NeedsStoryTutorial()
        {
            return Tutorial.TutorialUtility.IsTutorial(Tutorial.TutorialStep.CharaStorySelect);
        }

        private bool NeedsTutorialSummary()
        {
            return Tutorial.TutorialUtility.IsTutorial(Tutorial.TutorialStep.CharaStoryPlay);
        }

        private NaviMenuController _menuController;

        StoryUseKeyConfirmPopup _confirmPopup;

        private IEnumerator _prologueTutorial;

        #endregion

        /// <summary>
        /// Fades out whichever of chapter or route list is active; if both were active both fades
        /// run and both end on the season list.
        /// </summary>
        public void DisplaySeasonSelect()
        {
            CurrentDisplay = StorySelectSceneController.DisplayStatus.Season;

            if (ChapterSelect.gameObject.activeSelf)
            {
                ChapterSelect.DOFade(0, FadeTime).OnComplete(() =>
                {
                    ChapterSelect.gameObject.SetActive(false);
                    StorySelect.gameObject.SetActive(false);
                    SeasonSelect.gameObject.SetActive(true);
                    SeasonSelect.DOFade(1, FadeTime);

                    // Only the fade from the chapter list sets _chapterDrawn here.
                    _chapterDrawn = true;
                }).Play();
            }

            if (StorySelect.gameObject.activeSelf)
            {
                StorySelect.DOFade(0, FadeTime).OnComplete(() =>
                {
                    StorySelect.gameObject.SetActive(false);
                    ChapterSelect.gameObject.SetActive(false);
                    SeasonSelect.gameObject.SetActive(true);
                    SeasonSelect.DOFade(1, FadeTime);
                }).Play();
            }
        }

        /// <summary>
        /// Always fades the route list out, then shows the chapter list, re-initializing it only
        /// when SelectSeries is set.
        /// </summary>
        public void DisplayChapterSelect()
        {
            CurrentDisplay = StorySelectSceneController.DisplayStatus.Chapter;

            StorySelect.DOFade(0, FadeTime).OnComplete(() =>
            {
                StorySelect.gameObject.SetActive(false);
                SeasonSelect.gameObject.SetActive(false);

                ChapterSelect.gameObject.SetActive(true);
                if (SelectSeries != null)
                {
                    var chapterSelectController = ChapterSelect.gameObject.GetComponent<ChapterSelectController>();
                    chapterSelectController.Initialize(SelectSeries.stage_list, OnSelectChapter);
                }

                ChapterSelect.DOFade(1, FadeTime);
            }).Play();
        }

        private void OnSelectSeason(IStorySeries series)
        {
            var s = (StorySeriesDto) series;
            // One-stage series store null so later chapter displays skip re-initialization.
            SelectSeries = s.stage_list.Count == 1 ? null : s;

            // Chapter is the default target; it is overwritten with Story below for one-stage
            // series.
            CurrentDisplay = StorySelectSceneController.DisplayStatus.Chapter;
            ReturnStatus = StorySelectSceneController.DisplayStatus.Season;

            if (s.stage_list.Count == 1)
            {
                CurrentDisplay = StorySelectSceneController.DisplayStatus.Story;

                SeasonSelect.DOFade(0, FadeTime).OnComplete(() =>
                {
                    SeasonSelect.gameObject.SetActive(false);
                    StorySelect.gameObject.SetActive(true);
                    StorySelect.DOFade(1, FadeTime).Play();

                    var storyController = StorySelect.gameObject.GetComponent<StoryRouteController>();
                    // Uses the only stage; routeDtoList[0] throws if that stage has no routes, and
                    // it is used as the selected route even when locked.
                    var routeDtoList = s.stage_list[0].route_list;
                    storyController.Initialize(routeDtoList
                        .FindAll(r => r.release_flag)
                        .Select(dto => (StoryRouteDtoBase) dto).ToList(), routeDtoList[0]);

                    if (onShowStorySelect != null)
                    {
                        // Reports the first route's id, whether or not that route is released.
                        onShowStorySelect(routeDtoList[0].m_story_route_id);
                    }
                }).Play();
            }
            else
            {
                SeasonSelect.DOFade(0, FadeTime).OnComplete(() =>
                {
                    SeasonSelect.gameObject.SetActive(false);
                    ChapterSelect.gameObject.SetActive(true);
                    ChapterSelect.DOFade(1, FadeTime).Play();

                    var chapterSelectController = ChapterSelect.gameObject.GetComponent<ChapterSelectController>();
                    chapterSelectController.Initialize(s.stage_list, OnSelectChapter);

                    _chapterDrawn = true;
                }).Play();
            }
        }

        /// <summary>
        /// Receives the chapter's routes and the chosen route; return is set to Chapter because
        /// this path always comes from the chapter list.
        /// </summary>
        private void OnSelectChapter(List<StoryRouteMainDto> routeList, StoryRouteMainDto route)
        {
            CurrentDisplay = StorySelectSceneController.DisplayStatus.Story;
            ReturnStatus = StorySelectSceneController.DisplayStatus.Chapter;

            ChapterSelect.DOFade(0, FadeTime).OnComplete(() =>
            {
                ChapterSelect.gameObject.SetActive(false);
                StorySelect.gameObject.SetActive(true);

                StorySelect.DOFade(1, FadeTime).Play();
                var storySelect = StorySelect.gameObject.GetComponent<StoryRouteController>();
                // Lists only released routes while still passing the chosen route as the
                // selection.
                storySelect.Initialize(
                    routeList.FindAll(r => r.release_flag).Select(dto => (StoryRouteDtoBase) dto).ToList(), route);
                _episodeDrawn = true;

                if (onShowStorySelect != null)
                {
                    onShowStorySelect(route.m_story_route_id);
                }
            }).Play();
        }
    }
}
