/*
 * Runs the story selection screen. On entry it leaves for another scene during two tutorial steps.
 * Otherwise it fetches the story list and preloads tutorial images. It then shows one of five
 * panels (main, sub, other, events, campaign), each driven by its own select controller. Switching
 * tabs fades the current panel out, reuses part data cached in the shared StoryListDto or fetches
 * it, then fades the new panel in and refreshes the navigator and key counter. The back button
 * follows a return-state machine in _returnStatus, which other controllers set through
 * ReturnStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Story;
using Quaritro.Story.Campaign;
using Quaritro.Story.Card;
using Quaritro.Story.Events;
using Quaritro.Story.Main;
using Quaritro.Story.Roman;
using Quaritro.Tutorial;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Story
{
  public class StorySelectSceneController : SceneControllerBase
  {
    /// <summary>
    /// Assigned in OnEnterScene only after the tutorial redirects are passed, so it stays unset
    /// when the scene is left at once.
    /// </summary>
    public static StorySelectSceneController Instance;
    /// <summary>
    /// Main-tab panel. GetPartListDisplayArea maps each StoryPartCategory to one of these five
    /// groups, and tab switches fade their alpha.
    /// </summary>
    [SerializeField]
    private CanvasGroup _storyMain;
    [SerializeField]
    private CanvasGroup _storyRoman;
    [SerializeField]
    private CanvasGroup _storyCard;
    [SerializeField]
    private CanvasGroup _storyEvent;
    [SerializeField]
    private CanvasGroup _storyCampaign;
    /// <summary>
    /// Owned-key label. RefreshStoryKey hides its parent object on every tab except main and sub.
    /// </summary>
    [SerializeField]
    private Text _keyAmountText;
    [SerializeField]
    private RawImage _keyIcon;
    [SerializeField]
    private StoryPartTabController _tabController;
    /// <summary>
    /// Turned on by TapBlock; nothing in this class turns it off again.
    /// </summary>
    [SerializeField]
    private GameObject _tapBlockCollider;
    [SerializeField]
    private TutorialPopup pfTutorialPopup;
    /// <summary>
    /// Story list from the server. GetAndRefresh merges parts fetched later into it, so returning
    /// to a tab reuses the cached part instead of requesting again.
    /// </summary>
    private StoryListDto _dto;
    private NavigationController _navigator;
    /// <summary>
    /// Combined with _currentTab to build the text keys in RefreshNavigator; other controllers
    /// write it through CurrentDisplay.
    /// </summary>
    private StorySelectSceneController.DisplayStatus _currentDisplay = StorySelectSceneController.DisplayStatus.Season;
    /// <summary>
    /// Screen the back button leads to next. Its default is Home, the enum's first member, so Back
    /// leaves the scene until a controller sets a deeper status.
    /// </summary>
    private StorySelectSceneController.DisplayStatus _returnStatus;
    /// <summary>
    /// Holds the enum's zero value unless the scene parameter supplies a tab.
    /// </summary>
    private StoryPartCategory _currentTab;
    /// <summary>
    /// Tab-switch fade in seconds; GetAndRefresh uses the same 0.3 as a literal.
    /// </summary>
    private const float FadeTime = 0.3f;
    private StoryMainSelectController _storyMainController;
    private StoryRomanSelectController _storyRomanController;
    private StoryCardSelectController _storyCardController;
    private StoryEventsSelectController _storyEventsController;
    private StoryCampaignSelectController _storyCampaignController;
    private IEnumerator _storyTutorial;
    private IEnumerator _summaryTutorial;
    /// <summary>
    /// Filled with 1 and 2 for the story tutorial and with 3 and 4 for the summary tutorial;
    /// OnEnterScene repeats this path as a literal.
    /// </summary>
    public const string TutorialImagePathFormat = "/tutorial/body/Img_Tutorial_Story{0}.png";
    /// <summary>
    /// Key cost of releasing a story. StoryUseKeyConfirmPopup compares owned keys against the
    /// literal 1.
    /// </summary>
    public const int RequiredKeyCount = 1;

    public StoryListDto StoryListDto
    {
      get
      {
        return this._dto;
      }
    }

    public StorySelectSceneController.DisplayStatus ReturnStatus
    {
      set
      {
        this._returnStatus = value;
      }
    }

    public StorySelectSceneController.DisplayStatus CurrentDisplay
    {
      set
      {
        this._currentDisplay = value;
      }
    }

    public StoryPartCategory CurrentTab
    {
      get
      {
        return this._currentTab;
      }
    }

    /// <summary>
    /// During the FriendGacha or RoutineSetting tutorial step it goes straight to gacha top or
    /// home. Otherwise it fetches the list for the current tab. Only on success does it set up
    /// tabs, key counter, first panel, sub controllers, popup hooks and the back button. On failure
    /// the coroutine just ends.
    /// </summary>
    public override IEnumerator OnEnterScene()
    {
      if (TutorialUtility.IsTutorial(TutorialStep.FriendGacha))
      {
        SceneTransitionManager.GotoScene(SceneType.GachaTop, (object) null, new TransitionType?());
      }
      else if (TutorialUtility.IsTutorial(TutorialStep.RoutineSetting))
      {
        SceneTransitionManager.GotoScene(SceneType.Home, (object) null, new TransitionType?());
      }
      else
      {
        yield return base.OnEnterScene();
        StorySelectSceneController.Instance = this;
        this._navigator = NavigationController.Instance;
        // The parameter is cast directly, so any non-null scene parameter must implement
        // IStorySelectParam.
        if (SceneTransitionManager.currentSceneParam != null)
        {
          IStorySelectParam currentSceneParam = (IStorySelectParam) SceneTransitionManager.currentSceneParam;
          this._currentTab = currentSceneParam.GetCurrentStoryPart();
        }
        // The callback records the result flag, and _dto is assigned whatever that flag is.
        bool succeeded = false;
        yield return new StoryListApi(new StoryListPostParameter(this._currentTab)).ConnectAndWait<StoryListDto>((Action<bool, StoryListDto>) ((suc, dto) =>
        {
          succeeded = suc;
          this._dto = dto;
        }));
        if (succeeded)
        {
          // Each tutorial block waits for its downloads, so the images exist before OnAppearScene
          // starts the matching tutorial.
          if (this.NeedsPrologueTutorial())
          {
            TextureLoader.Default.RegisterDownloadInfo("/story_select/Img_Story_01.png", ResourceDownloader.QueueType.Default);
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.None, (Action<ResourceDownloader.DownloadResult>) null, ResourceDownloader.QueueType.Default);
          }
          if (this.NeedsStoryTutorial())
          {
            for (int i = 1; i <= 2; ++i)
              TextureLoader.Default.RegisterDownloadInfo(string.Format("/tutorial/body/Img_Tutorial_Story{0}.png", i), ResourceDownloader.QueueType.Default);
            TutorialUtility.RegisterDownloadTutorialChara(new TutorialChara[2]{ TutorialChara.nn00aa, TutorialChara.nn00ac });
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, (Action<ResourceDownloader.DownloadResult>) null, ResourceDownloader.QueueType.Default);
          }
          if (this.NeedsTutorialSummary())
          {
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_1.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_2.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_3.png", ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_4.png", ResourceDownloader.QueueType.Default);
            // Adds the Story3 and Story4 images on top of the four popup images registered above.
            for (int i = 3; i <= 4; ++i)
              TextureLoader.Default.RegisterDownloadInfo(string.Format("/tutorial/body/Img_Tutorial_Story{0}.png", i), ResourceDownloader.QueueType.Default);
            TutorialUtility.RegisterDownloadTutorialChara(new TutorialChara[4]{ TutorialChara.nn00aa, TutorialChara.nn00ac, TutorialChara.nn00ad, TutorialChara.nn00af });
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, (Action<ResourceDownloader.DownloadResult>) null, ResourceDownloader.QueueType.Default);
          }
          // The tab bar gets per-part badge counts and reports clicks to OnToggleTab.
          // GetAndRefresh then shows the first panel with a zero fade.
          this._tabController.Initialize(this._dto.story.GetBadgeCountList(), (UnityEngine.Events.UnityAction<StoryPartCategory>) (part => this.OnToggleTab(part)), this._currentTab);
          this.RefreshStoryKey();
          this.GetAndRefresh(this._currentTab, false);
          this.RefreshNavigator();
          // OnBack, OnAppearScene and the popup hooks below use these controller references.
          this._storyMainController = this._storyMain.GetComponent<StoryMainSelectController>();
          this._storyRomanController = this._storyRoman.GetComponent<StoryRomanSelectController>();
          this._storyCardController = this._storyCard.GetComponent<StoryCardSelectController>();
          this._storyEventsController = this._storyEvent.GetComponent<StoryEventsSelectController>();
          this._storyCampaignController = this._storyCampaign.GetComponent<StoryCampaignSelectController>();
          // Hooks are wired only when the response has popup info. The main controller passes a
          // route id so popups can target routes; the roman, card and campaign hooks pass 0,
          // meaning any popup for the current tab. The events controller gets no hook.
          if (this._dto.popup_info != null)
          {
            this._storyMainController.onShowStorySelect = (Action<int>) (routeId => this.StartCoroutine(this.ShowTutorialPopupIfNeeded(routeId)));
            this._storyRomanController.onShowCharaSelect = (Action) (() => this.StartCoroutine(this.ShowTutorialPopupIfNeeded(0)));
            this._storyCardController.onShowCharaSelect = (Action) (() => this.StartCoroutine(this.ShowTutorialPopupIfNeeded(0)));
            this._storyCampaignController.onShowCharaSelect = (Action) (() => this.StartCoroutine(this.ShowTutorialPopupIfNeeded(0)));
          }
          this._navigator.SetBackButtonCallback((UnityEngine.Events.UnityAction) (() => this.OnBack()));
        }
      }
    }

    /// <summary>
    /// Starts at most one tutorial on the main controller, in priority order: story select, then
    /// summary, then prologue.
    /// </summary>
    public override IEnumerator OnAppearScene()
    {
      yield return base.OnAppearScene();
      if (this.NeedsStoryTutorial())
      {
        this._storyTutorial = this._storyMainController.PlayStoryTutorial();
        this.StartCoroutine(this._storyTutorial);
      }
      else if (this.NeedsTutorialSummary())
      {
        this._summaryTutorial = this._storyMainController.PlayTutorialSummary();
        this.StartCoroutine(this._summaryTutorial);
      }
      else if (this.NeedsPrologueTutorial())
        this.StartCoroutine(this._storyMainController.PlayPrologueTutorial());
    }

    /// <summary>
    /// A running tutorial is ended and awaited before TutorialManager.DestroyAll, so teardown does
    /// not run under a live tutorial.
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
    /// Keys apply only to main and sub. Main counts ItemIdStoryKeyMain and sub counts
    /// ItemIdStoryKeySub, formatted by StringUtil.CreateCommaSeparatedNumber.
    /// </summary>
    public void RefreshStoryKey()
    {
      if (this._currentTab != StoryPartCategory.main && this._currentTab != StoryPartCategory.sub)
      {
        this._keyAmountText.transform.parent.gameObject.SetActive(false);
      }
      else
      {
        int itemId = this._currentTab == StoryPartCategory.main ? MItemData.ItemIdStoryKeyMain : MItemData.ItemIdStoryKeySub;
        this._keyAmountText.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(itemId));
        this._keyAmountText.transform.parent.gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Text keys are suffixed with tab and display names; for example, tab main on display Season
    /// reads "scene_title_StorySelect_main_Season". The help button opens the help webview with the
    /// looked-up hash. Call it again after either value changes.
    /// </summary>
    public void RefreshNavigator()
    {
      ExternalTextController instance = ExternalTextController.Instance;
      string title = instance.GetText(string.Format("scene_title_StorySelect_{0}_{1}", this._currentTab.ToString(), this._currentDisplay.ToString()));
      string description = instance.GetText(string.Format("scene_descriotion_StorySelect_{0}_{1}", this._currentTab.ToString(), this._currentDisplay.ToString()));
      string hash = instance.GetText(string.Format("scene_help_id_StorySelect_{0}_{1}", this._currentTab.ToString(), this._currentDisplay.ToString()));
      this._navigator.SetTitle(title);
      this._navigator.SetDescription(description);
      this._navigator.SetHelpButtonCallback((UnityEngine.Events.UnityAction) (() => WebviewPopupManager.Show("/webview/page/help", new Dictionary<string, string>()
      {
        {
          "hash",
          hash
        }
      }, ExternalTextController.Instance.GetText("how_to_play"), true)));
    }

    public bool IsCurrentTab(StoryPartCategory part)
    {
      return this._currentTab == part;
    }

    public void TapBlock()
    {
      this._tapBlockCollider.SetActive(true);
    }

    /// <summary>
    /// Steps back one level per press. For example, from Chapter it shows chapter select and sets
    /// Season. The next press shows season select and sets Home, and the one after leaves the
    /// scene. Story-level values have no case here and only refresh the navigator.
    /// </summary>
    private void OnBack()
    {
      switch (this._returnStatus)
      {
        case StorySelectSceneController.DisplayStatus.Home:
          // Leaves for the event top only when the scene was opened with Events.StorySelectParam
          // and a current fes is set; otherwise it goes to Home.
          if (SceneTransitionManager.currentSceneParam != null && ContentsDataManager.Instance.CurrentMFes != null && (object) SceneTransitionManager.currentSceneParam.GetType() == (object) typeof (Events.StorySelectParam))
          {
            new SceneTransitionService().GoToEventTop(ContentsDataManager.Instance.CurrentMFes.m_fes_id, ContentsDataManager.Instance.CurrentMFes.isRevival, new TransitionType?(TransitionType.BgChange));
            break;
          }
          SceneTransitionManager.GotoScene(SceneType.Home, (object) null, new TransitionType?(TransitionType.BgChange));
          break;
        case StorySelectSceneController.DisplayStatus.Season:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Home;
          this._storyMainController.DisplaySeasonSelect();
          break;
        case StorySelectSceneController.DisplayStatus.Chapter:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Season;
          this._storyMainController.DisplayChapterSelect();
          break;
        case StorySelectSceneController.DisplayStatus.RomanCharacter:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Home;
          this._storyRomanController.DisplayCharacterSelect();
          break;
        case StorySelectSceneController.DisplayStatus.CardCharacter:
        case StorySelectSceneController.DisplayStatus.QuestCharacter:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Home;
          this._storyCardController.DisplayCharacterSelect();
          break;
        case StorySelectSceneController.DisplayStatus.EventSeries:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Home;
          this._storyEventsController.BackToEventSelect();
          break;
        case StorySelectSceneController.DisplayStatus.CampaignCharactor:
          this._returnStatus = StorySelectSceneController.DisplayStatus.Home;
          this._storyCampaignController.DisplayCharaSelect();
          break;
      }
      this.RefreshNavigator();
    }

    /// <summary>
    /// Re-selecting the current tab does nothing, so no fade or request runs.
    /// </summary>
    private void OnToggleTab(StoryPartCategory part)
    {
      if (this.CurrentTab == part)
        return;
      this.GetAndRefresh(part, true);
    }

    /// <summary>
    /// Fades out the panel of the old _currentTab, and on tween completion switches _currentTab to
    /// the new part. It then shows the cached part, or requests the part first. If that request
    /// fails, nothing more runs: the old panel stays at alpha 0 while _currentTab already holds the
    /// new part.
    /// </summary>
    private void GetAndRefresh(StoryPartCategory part, bool requireFade = true)
    {
      // With requireFade false, both the fade-out and the later fade-in take 0 seconds.
      float fadeTime = requireFade ? 0.3f : 0.0f;
      this.GetPartListDisplayArea(this._currentTab).DOFade(0.0f, fadeTime).OnComplete<Tweener>((TweenCallback) (() =>
      {
        this._currentTab = part;
        if (this._dto.story.IsSetStoryList(part))
        {
          this.DisplayStoryPart(part, fadeTime);
        }
        else
        {
          new StoryListApi(new StoryListPostParameter(part)).Connect<StoryListDto>((Action<bool, StoryListDto>) ((suc, dto) =>
          {
            if (!suc)
              return;
            // Caching the fetched part lets IsSetStoryList skip the request on later visits.
            this._dto.story.SetStoryList(dto.story, part);
            this.DisplayStoryPart(part, fadeTime);
          }));
        }
      })).Play<Tweener>();
    }

    /// <summary>
    /// All five panels are deactivated and zeroed so only the target shows. The target is activated
    /// before Initialize, and _currentTab, set earlier, must already match for RefreshNavigator,
    /// RefreshStoryKey and ReplaceKeyIcon.
    /// </summary>
    private void DisplayStoryPart(StoryPartCategory part, float fadeTime)
    {
      this._storyMain.gameObject.SetActive(false);
      this._storyRoman.gameObject.SetActive(false);
      this._storyCard.gameObject.SetActive(false);
      this._storyEvent.gameObject.SetActive(false);
      this._storyCampaign.gameObject.SetActive(false);
      this._storyMain.alpha = 0.0f;
      this._storyRoman.alpha = 0.0f;
      this._storyCard.alpha = 0.0f;
      this._storyEvent.alpha = 0.0f;
      this._storyCampaign.alpha = 0.0f;
      CanvasGroup partListDisplayArea = this.GetPartListDisplayArea(part);
      partListDisplayArea.gameObject.SetActive(true);
      this.RefreshStoryPart(part);
      this.RefreshNavigator();
      this.RefreshStoryKey();
      this.ReplaceKeyIcon();
      partListDisplayArea.DOFade(1f, fadeTime);
    }

    /// <summary>
    /// Any category outside the five handled ones throws.
    /// </summary>
    private CanvasGroup GetPartListDisplayArea(StoryPartCategory part)
    {
      switch (part)
      {
        case StoryPartCategory.main:
          return this._storyMain;
        case StoryPartCategory.sub:
          return this._storyRoman;
        case StoryPartCategory.other:
          return this._storyCard;
        case StoryPartCategory.events:
          return this._storyEvent;
        case StoryPartCategory.campaign:
          return this._storyCampaign;
        default:
          throw new SystemException("Invalid StoryPartCategory: " + (object) part);
      }
    }

    /// <summary>
    /// Looks up the part's DTO and hands it to the panel's StoryPartSelectControllerBase, which
    /// every panel object must carry.
    /// </summary>
    private void RefreshStoryPart(StoryPartCategory part = StoryPartCategory.main)
    {
      StoryPartDtoBase storyPartDto = this._dto.story.GetStoryPartDto(part);
      this.GetPartListDisplayArea(part).GetComponent<StoryPartSelectControllerBase>().Initialize(storyPartDto);
    }

    /// <summary>
    /// Only main and sub load a key icon; for the other three tabs the counter is hidden and the
    /// icon is left as is. Unknown categories throw.
    /// </summary>
    private void ReplaceKeyIcon()
    {
      switch (this.CurrentTab)
      {
        case StoryPartCategory.main:
          TextureLoader.Item.LoadOrDownload(MItemData.ItemIdStoryKeyMain, this._keyIcon, (Action) null);
          break;
        case StoryPartCategory.sub:
          TextureLoader.Item.LoadOrDownload(MItemData.ItemIdStoryKeySub, this._keyIcon, (Action) null);
          break;
        case StoryPartCategory.other:
        case StoryPartCategory.events:
        case StoryPartCategory.campaign:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// True for either prologue step, PrologueStart_1_2_3 or PrologueStart_4_5.
    /// </summary>
    private bool NeedsPrologueTutorial()
    {
      if (!TutorialUtility.IsTutorial(TutorialStep.PrologueStart_1_2_3))
        return TutorialUtility.IsTutorial(TutorialStep.PrologueStart_4_5);
      return true;
    }

    private bool NeedsStoryTutorial()
    {
      return TutorialUtility.IsTutorial(TutorialStep.CharaStorySelect);
    }

    private bool NeedsTutorialSummary()
    {
      return TutorialUtility.IsTutorial(TutorialStep.CharaStoryPlay);
    }

    /// <summary>
    /// Collects popups aimed at the current tab, downloads their images, shows them in sequence and
    /// then removes them from _dto, so each shows only once per loaded list.
    /// </summary>
    private IEnumerator ShowTutorialPopupIfNeeded(int routeId = 0)
    {
      if (this._dto.popup_info != null && this._dto.popup_info.Count > 0)
      {
        List<PopupBody> popupList = new List<PopupBody>();
        Action removeInfo = (Action) null;
        using (List<StoryPopupInfo>.Enumerator enumerator = this._dto.popup_info.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            StoryPopupInfo popup = enumerator.Current;
            bool isTarget = false;
            // A popup qualifies for routeId 0 when one of its targets names the current tab.
            StoryTargetInfo storyTargetInfo = popup.target_info.FirstOrDefault<StoryTargetInfo>((Func<StoryTargetInfo, bool>) (p => p.target_tab == this._currentTab));
            isTarget = storyTargetInfo != null;
            // With a route id and a non-empty id list, only the list decides. For example, route 5
            // matches [3,5] but not [3], while an empty or null list keeps the tab match.
            if (routeId > 0 && storyTargetInfo != null && storyTargetInfo.target_id_list != null && storyTargetInfo.target_id_list.Length > 0)
              isTarget = ((IEnumerable<int>) storyTargetInfo.target_id_list).Any<int>((Func<int, bool>) (targetId => targetId == routeId));
            if (isTarget)
            {
              popupList.Add((PopupBody) popup);
              // Removal is deferred into a delegate because changing popup_info while enumerating
              // it would break the enumerator. It runs only after the popups have been shown.
              removeInfo += (Action) (() => this._dto.popup_info.Remove(popup));
            }
          }
        }
        if (popupList.Count > 0)
        {
          foreach (PopupBody popupBody in popupList)
          {
            if (popupBody.image_list != null && popupBody.image_list.Count > 0)
            {
              foreach (string imagePath in popupBody.image_list)
                TextureLoader.Default.RegisterDownloadInfo("tutorial/body/" + imagePath, ResourceDownloader.QueueType.Default);
            }
          }
          yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, (Action<ResourceDownloader.DownloadResult>) null, ResourceDownloader.QueueType.Default);
          // Waits for every popup in the list to be shown before the shown entries are removed.
          yield return CommonPopupManager.ShowPopupListAndWait(popupList);
          if (removeInfo != null)
            removeInfo();
        }
      }
    }

    /// <summary>
    /// Screens inside story selection. OnBack handles only the selection-level values.
    /// </summary>
    public enum DisplayStatus
    {
      Home,
      Season,
      Chapter,
      Story,
      RomanCharacter,
      RomanStory,
      CardCharacter,
      CardStory,
      QuestCharacter,
      QuestStory,
      EventSeries,
      EventStory,
      CampaignCharactor,
      CampaignStory,
    }
  }
}
