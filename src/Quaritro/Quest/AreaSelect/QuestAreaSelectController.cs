/*
 * Drives the quest area select scene: it picks a category and difficulty from the last played area
 * and the incoming scene parameter, fetches the area list if none was passed in, fills the stage
 * list and downloads button textures, then wires the category tabs, difficulty tabs and back
 * button. Category and Difficulty are shared state that every tab callback reads when it asks the
 * Dto for a stage list. Update and OnApplicationPause add up elapsed time, which
 * UpdateAreaTimeupData subtracts from stage countdowns on each tab switch, and a weekly stage
 * running out triggers a reload of the list. The scene lifecycle overrides start, tear down and
 * end a first-time tutorial that waits for a click on the first area.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System.Collections;
    using System.Linq;
    using DG.Tweening;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UpperView;

    public class QuestAreaSelectController : SceneControllerBase
    {
        [Header("子コントローラ")]
        [SerializeField]
        private QuestAreaSelectTabGroupController CategoryTabController;

        [SerializeField]
        private QuestAreaDifficultyTabsController DifficultyTabController;

        [SerializeField]
        private AreaListController ListController;

        [SerializeField]
        private AreaHeaderController AreaHeaderController;

        [SerializeField]
        private GameObject _noEventLabel;

        /// <summary>
        /// Area list for the scene; it is either passed in through the scene parameter or fetched
        /// in OnEnterScene, and Refresh replaces it whole.
        /// </summary>
        private AreaListDto Dto;

        private Quaritro.Model.AreaCategory Category;

        private AreaDifficulty Difficulty;

        private Button AsakusaBtn;

        /// <summary>
        /// Seconds since the last countdown sync; frame time and time spent paused add to it, and
        /// UpdateAreaTimeupData and Refresh reset it.
        /// </summary>
        private float _elapsedTime;

        private float _pausedTime;

        /// <summary>
        /// Deck number taken from a UAreaStage scene parameter and copied onto every stage on
        /// entry; it stays 0 when no such parameter arrives.
        /// </summary>
        private int _lastUseDeckNumber;

        private Button _areaButton;

        private IEnumerator _questTutorial;

        /// <summary>
        /// Set when Update starts a Refresh; nothing in this class clears it, so each controller
        /// instance reloads at most once.
        /// </summary>
        private bool _isExeRefresh;

        public override IEnumerator OnEnterScene()
        {
            // The last played area only gives a default category; SetSceneParam runs afterwards
            // and overrides it whenever the parameter carries a category.
            Quaritro.Model.LastPlayedArea lastPlayArea = Quaritro.Model.LastPlayedArea.Get();
            if (lastPlayArea != null)
            {
                this.Category = lastPlayArea.area_category;
            }

            this.SetSceneParam();
            this.SetNavigator(this.Category);

            yield return base.OnEnterScene();

            // The list is fetched only when no Dto came with the scene parameter; on failure the
            // coroutine ends before any list or tab is set up.
            if (this.Dto == null)
            {
                bool succeeded = false;

                yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) =>
                {
                    succeeded = suc;
                    this.Dto = dto;
                });

                if (!succeeded)
                {
                    yield break;
                }
            }

            // Falls back to the main category when the chosen category and difficulty pair has no
            // stage list.
            if (this.Dto.FindUAreaStageList(this.Category, this.Difficulty) == null)
            {
                this.Category = Quaritro.Model.AreaCategory.main;
            }

            this.ListController.SetItemList(this.Dto.FindUAreaStageList(this.Category, this.Difficulty));
            this._noEventLabel.SetActive(this.Category == Quaritro.Model.AreaCategory.events && this.ListController.currentDataList.Count == 0);

            // Every stage gets the deck number from the scene parameter and registers its button
            // texture by area stage id, so the single download below fetches all of them before
            // the scene continues.
            this.Dto.AllStages.ForEach(stage =>
            {
                stage.LastUseDeckNumber = this._lastUseDeckNumber;
                TextureLoader.Quest.RegisterDownloadInfo("Button_Quest_Area_" + stage.MAreaStage.m_area_stage_id + ".png");
            });

            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            // Captured once: the back button goes by the category the scene was entered with, even
            // after the user switches tabs.
            var currentCategory = this.Category;

            Quaritro.Common.NavigationController.Instance.SetBackButtonCallback(() =>
            {
                if (
                    (currentCategory == Quaritro.Model.AreaCategory.events) &&
                    (ContentsDataManager.Instance.CurrentMFes != null))
                {
                    new Quaritro.Common.SceneTransitionService().GoToEventTop(
                        ContentsDataManager.Instance.CurrentMFes.m_fes_id,
                        ContentsDataManager.Instance.CurrentMFes.isRevival,
                        TransitionType.BgChange);
                }
                else
                {
                    SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
                }
            });

            // Redraws everything that depends on the current Category: title, header from the
            // first stage, difficulty tabs or weekly centering, and any popups the Dto holds for
            // that category. It runs once at entry and again after each category tab switch.
            UnityEngine.Events.UnityAction DrawCategoryAreaList = delegate
            {
                this.SetNavigator(this.Category);
                var areaStageList = this.Dto.FindUAreaStageList(this.Category, this.Difficulty);

                this.AreaHeaderController.Initialize(areaStageList.FirstOrDefault(), null);

                if (this.Dto.isLevelCategory(this.Category))
                {
                    var difficultyTabInfos = this.Dto.DifficultyTabInfos;

                    // Additional labels are kept only for the main category; for the others they
                    // are cleared in place on the Dto's tab info objects.
                    if (this.Category != Quaritro.Model.AreaCategory.main)
                    {
                        foreach (var diftab in difficultyTabInfos)
                        {
                            diftab.AdditionalLabel = null;
                        }
                    }

                    this.DifficultyTabController.gameObject.SetActive(true);

                    this.DifficultyTabController.Initialize(
                        difficultyTabInfos,
                        (difficulty) =>
                        {
                            // On a difficulty change, countdowns are synced with elapsed time
                            // first, then the list is reloaded for the new difficulty and scrolled
                            // back to the start.
                            this.Difficulty = difficulty;

                            this.UpdateAreaTimeupData();
                            this.ListController.SetItemList(this.Dto.FindUAreaStageList(this.Category, this.Difficulty));
                            this.ListController
                                .GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
                        },
                        this.Difficulty);
                }
                else
                {
                    // Categories without levels hide the difficulty tabs; the weekly list is
                    // centred on its first enabled stage.
                    this.DifficultyTabController.gameObject.SetActive(false);

                    if (this.Category == Quaritro.Model.AreaCategory.weekly)
                    {
                        this.ListController.CenteringObject(this.Dto.FindUAreaStageList(this.Category, this.Difficulty).FindIndex(a => a.is_enable));
                    }
                }

                var popupBodyList = this.Dto.PickAreaPopupList(this.Category);

                if (popupBodyList != null)
                {
                    this.StartCoroutine(CommonPopupManager.ShowPopupListAndWait(popupBodyList));
                }
            };

            this.CategoryTabController.Initialize(this.Dto, this.Category, (areaDto, category) =>
            {
                // Tapping the category that is already selected does nothing.
                if (this.Category == category)
                {
                    return;
                }

                // Category must be set before the list reload and DrawCategoryAreaList, which both
                // read it.
                this.Category = category;
                this.UpdateAreaTimeupData();
                this.ListController.SetItemList(this.Dto.FindUAreaStageList(this.Category, this.Difficulty));
                this.ListController
                    .GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
                this._noEventLabel.SetActive(this.Category == Quaritro.Model.AreaCategory.events && this.ListController.currentDataList.Count == 0);

                DrawCategoryAreaList();
            });

            DrawCategoryAreaList();
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // The tutorial runs as its own coroutine, so OnAppearScene returns without waiting for
            // the area click.
            if (this.NeedsQuestTutorial())
            {
                this._questTutorial = this.PlayQuestTutorial();
                this.StartCoroutine(this._questTutorial);
            }
        }

        public override IEnumerator OnDisappearScene()
        {
            // While the tutorial step is active, leaving the scene removes the arrow, focus,
            // overlay and lifted objects before OnExitScene ends the tutorial.
            if (this.NeedsQuestTutorial())
            {
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay(true);
                TutorialManager.LiftDownAllObject();
            }

            yield break;
        }

        public override IEnumerator OnExitScene()
        {
            if (this.NeedsQuestTutorial())
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }

        private void Update()
        {
            this._elapsedTime += UnityEngine.Time.deltaTime;

            if (this.Dto == null || this.Dto.AllStages == null)
            {
                return;
            }

            if (!this._isExeRefresh)
            {
                // A stage counts as timed out when it has a countdown (-1 means none), is still
                // enabled, and its remaining seconds minus elapsed time reach zero, e.g. 5
                // remaining and 5.2 elapsed. Only a weekly stage timing out starts a reload.
                var timeup_stage = this.Dto.AllStages.Find(s => s.remaining_seconds != -1 && s.is_enable && (s.remaining_seconds - this._elapsedTime) <= 0f);

                if (timeup_stage != null && timeup_stage.MArea.area_category == Quaritro.Model.AreaCategory.weekly)
                {
                    this._isExeRefresh = true;
                    this.StartCoroutine(this.Refresh());
                }
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // Update does not run while the app is paused, so the real-time gap between pause
                // and resume is added on resume; paused at 100 s and resumed at 160 s adds 60 s.
                this._pausedTime = UnityEngine.Time.realtimeSinceStartup;
            }
            else
            {
                var realtimeSinceStartup = UnityEngine.Time.realtimeSinceStartup;
                var elapsed = realtimeSinceStartup - this._pausedTime;
                this._elapsedTime += elapsed;
            }
        }

        /// <summary>
        /// Dims the screen, waits half a second, then focuses and lifts the first area cell's
        /// button with an arrow at fixed screen positions; the coroutine ends on the first click of
        /// that button.
        /// </summary>
        public IEnumerator PlayQuestTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(.5f);

            //フォーカス
            this._areaButton = this.ListController.GetCellByIndex(0).GetComponentInChildren<Button>();
            TutorialManager.ShowFocus(new UnityEngine.Vector2(-441, -90f), new UnityEngine.Vector2(340f, 540f), TutorialFocusShape.Rectangle, false);
            TutorialManager.ShowArrow(new Vector2(-330f, -80f), TutorialArrowDirection.Left);
            TutorialManager.LiftUpObject(this._areaButton.gameObject, false, true);

            // IsReadyTest is raised only after the focus and arrow are in place.
            this.IsReadyTest = true;
            // エリアクリック待ち
            yield return this._areaButton.OnClickAsObservable().First().ToYieldInstruction();
        }

        private bool NeedsQuestTutorial()
        {
            return Quaritro.Tutorial.TutorialUtility.IsTutorial(Quaritro.Tutorial.TutorialStep.RoutineSetting);
        }

        /// <summary>
        /// Applies elapsed time to every stage with a countdown, rounding up, then resets the
        /// timer: with 30 s remaining and 12.3 s elapsed, 13 is subtracted, leaving 17. Stages that
        /// reach zero are disabled, except event stages, which stay enabled.
        /// </summary>
        private void UpdateAreaTimeupData()
        {
            foreach (var stage in this.Dto.AllStages)
            {
                if (stage.remaining_seconds == -1)
                {
                    continue;
                }

                stage.remaining_seconds -= Mathf.CeilToInt(this._elapsedTime);

                if (stage.remaining_seconds <= 0 && stage.MArea.area_category != Quaritro.Model.AreaCategory.events)
                {
                    stage.is_enable = false;
                }
            }

            this._elapsedTime = 0f;
        }

        /// <summary>
        /// Reloads the area list after a weekly stage times out; the timer restarts before the
        /// request, and the list is redrawn only when weekly is the current category. On failure
        /// nothing is redrawn.
        /// </summary>
        private IEnumerator Refresh()
        {
            var succeeded = false;
            this._elapsedTime = 0f;

            yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) =>
            {
                succeeded = suc;
                this.Dto = dto;
            });

            if (!succeeded)
            {
                yield break;
            }

            if (this.Category == Quaritro.Model.AreaCategory.weekly)
            {
                this.ListController.SetItemList(this.Dto.FindUAreaStageList(this.Category, this.Difficulty));
            }
        }

        /// <summary>
        /// Three parameter kinds are accepted: a QuestAreaSelectSceneParam sets Dto, category and
        /// difficulty; a bare AreaListDto sets only the Dto; a UAreaStage sets category, difficulty
        /// and deck number but no Dto, so OnEnterScene fetches one. Any other parameter leaves the
        /// values untouched.
        /// </summary>
        private void SetSceneParam()
        {
            if (SceneTransitionManager.currentSceneParam is QuestAreaSelectSceneParam)
            {
                var sceneParam = (QuestAreaSelectSceneParam)SceneTransitionManager.currentSceneParam;
                this.Dto = sceneParam.Dto;
                this.Category = sceneParam.AreaCategory;
                this.Difficulty = sceneParam.AreaDifficulty;
            }
            else if (SceneTransitionManager.currentSceneParam is AreaListDto)
            {
                this.Dto = (AreaListDto)SceneTransitionManager.currentSceneParam;
            }
            else if (SceneTransitionManager.currentSceneParam is UAreaStage)
            {
                var uAreaStage = (UAreaStage)SceneTransitionManager.currentSceneParam;
                this.Category = uAreaStage.MArea.area_category;
                // Difficulty is parsed from the stage type's name, so the two enums must share
                // member names.
                this.Difficulty = Quaritro.EnumUtil.Parse<AreaDifficulty>(uAreaStage.MAreaStage.stage_type.ToString());
                this._lastUseDeckNumber = uAreaStage.LastUseDeckNumber;
            }
        }

        private void SetNavigator(Quaritro.Model.AreaCategory category)
        {
            var exTextCtrl = ExternalTextController.Instance;
            var navCtrl = Quaritro.Common.NavigationController.Instance;

            // Both the title and description text keys end with the category's enum name.
            navCtrl.SetDescription(exTextCtrl.GetText("scene_descriotion_QuestAreaSelect_" + category.ToString()));
            navCtrl.SetTitle(exTextCtrl.GetText("scene_title_QuestAreaSelect_" + category.ToString()));
        }
    }
}
