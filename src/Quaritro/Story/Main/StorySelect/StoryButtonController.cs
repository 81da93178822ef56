/*
 * Drives one story entry button on the story select screen. Initialize stores the story and route,
 * sets the lock and new icons, dims locked cells and wires the click. A released story starts at
 * once. A locked one goes to ShowPopup, which either shows a popup explaining why it is locked or
 * offers a key-use confirmation. Confirming calls ReleaseStory, which sends a release request and,
 * on success, refreshes key counts, plays the unlock animation and starts the story when that
 * animation ends. Initialize must run before any click, because the handlers read StoryDto and
 * _route.
 */
using Quaritro.Story.Card;
using Quaritro.Story.Roman;
using RALDATOR.UpperView;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Story.Main.StorySelect
{
    public class StoryButtonController : MonoBehaviour
    {
        [SerializeField] private Button SelectButton;
        [SerializeField] private GameObject LockIcon;
        [SerializeField] private Animator UnLockEffect;
        [SerializeField] private GameObject NewIcon;
        [SerializeField] private Text StoryNumber;
        [SerializeField] private Text StoryName;
        [SerializeField] private List<Graphic> BaseObjectList;
        [SerializeField] private StoryOtherReleaseConditionPopup _otherReleaseConditionPopup;
        [SerializeField] private StoryReleaseConditionPopup _pfKeyShortagePopup;
        [SerializeField] private StoryUseKeyConfirmPopup _pfUseKeyPopup;
        [SerializeField] private StorySecondReleaseConditonPopup _romanReleaseConditionPopup;

        /// <summary>
        /// Assigned only when the key-use confirmation is shown, so it stays null until then;
        /// GetStoryReleasePopup hands it out.
        /// </summary>
        private StoryUseKeyConfirmPopup StoryReleasePopup;
        /// <summary>
        /// Set to true by the CreateAndShow callback for the key-use popup and never reset in this
        /// class.
        /// </summary>
        private bool _isPopupCreated;

        public StoryDtoBase StoryDto { get; private set; }
        private StoryRouteDtoBase _route;

        public void Initialize(StoryDtoBase story, bool isPrevStoryRelease, StoryRouteDtoBase route)
        {
            StoryDto = story;
            _route = route;
            bool isOther = StorySelectSceneController.Instance.IsCurrentTab(StoryPartCategory.other);

            // Previous-story gating does not apply on the other tab, so the flag is forced true
            // there. This also keeps ShowPopup from showing the previous-story alert.
            isPrevStoryRelease = isPrevStoryRelease || isOther;

            // Clears the old handler so a reused button that is initialized again does not stack
            // handlers, which would run the prompt or start the story more than once per click.
            SelectButton.onClick.RemoveAllListeners();
            // The lambda captures story, route and the adjusted isPrevStoryRelease as they are at
            // Initialize time.
            SelectButton.onClick.AddListener(()=>
            {
                if (!story.release_flag)
                {
                    ShowPopup(story, isPrevStoryRelease);
                    return;
                }
                StorySelectController.StartStory(story, route.GetStorySelectParam());

            });
            LockIcon.SetActive((!story.release_flag));
            // Shown only for stories that are released but not yet read.
            NewIcon.SetActive(story.release_flag && !story.read_flag);

            // On a first release the icon grows from zero to full size over 0.4 s. The flag is
            // cleared only when the tween completes, so the pop plays once for this DTO object.
            if (story.new_release_flag)
            {
                NewIcon.transform.localScale = Vector3.zero;
                NewIcon.transform.DOScale(Vector3.one, 0.4f).OnComplete(() =>
                {
                    story.new_release_flag = false;
                });
            }

            StoryName.text = story.title;
            StoryNumber.text = story.name;

            // Dims a locked cell unless it is on the main or sub tab and its previous story is
            // released. Such a cell can still be opened with a key, so it keeps full colour. For
            // example, (1, 0.8, 0.6, 1) halves to (0.5, 0.4, 0.3, 0.5), and the alpha is then
            // reset to 1 so only the brightness drops.
            if (!isPrevStoryRelease || isOther)
            {
                if (!story.release_flag)
                {
                    foreach (Graphic cell in BaseObjectList)
                    {
                        Color col = cell.color / 2;
                        col.a = 1;
                        cell.color = col;
                    }
                }
            }
        }

        public StoryUseKeyConfirmPopup GetStoryReleasePopup()
        {
            return StoryReleasePopup;
        }
        public bool IsPopupCreated()
        {
            return _isPopupCreated;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match returns. They cover the main-tab
        /// previous story, the sub-tab main route, other-tab and events-tab messages, and key
        /// shortage. If none match, the key-use confirmation is shown.
        /// </summary>
        private void ShowPopup(StoryDtoBase story, bool isPrevStoryRelease)
        {
            // A locked previous story on the main tab blocks key use entirely and only shows an
            // alert.
            if (IsCurrentPart(StoryPartCategory.main) && !isPrevStoryRelease)
            {
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("story_release_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("story_release_popup_previous_story"), null);
                return;
            }

            // On the sub tab the character's main route must be complete first. If it is, the code
            // falls through to the key check.
            if (IsCurrentPart(StoryPartCategory.sub))
            {
                if (!IsEnoughToReleaseRoman())
                {
                    ShowReleaseConditionStoryRoman();
                    return;
                }
            }

            if (IsCurrentPart(StoryPartCategory.other))
            {
                string message = string.Empty;
                // Only the Card and Quest small tabs set a message; any other small tab leaves it
                // empty.
                switch (StoryCardSelectController.Instance.CurrentSmallTab)
                {
                    case StoryOtherCategory.Card:
                        message = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("story_card_release_condition_popup_body"), story.title);
                        break;

                    case StoryOtherCategory.Quest:
                        message = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("story_quest_release_condition_popup_body"), story.title);
                        break;
                }
                UpperViewManager.CreateAndShow(_otherReleaseConditionPopup, UpperViewMode.Popup, UpperViewLayer.Popup).SetMessage(message);
                return;
            }

            if (IsCurrentPart(StoryPartCategory.events))
            {
                // On the events tab _route is cast to StoryEventRouteDto to read the event name,
                // so the route given to Initialize must be of that type.
                string message = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("story_event_release_popup_description"), ((StoryEventRouteDto)_route).EventName);
                UpperViewManager.CreateAndShow(_otherReleaseConditionPopup, UpperViewMode.Popup, UpperViewLayer.Popup).SetMessage(message);
                return;
            }

            // The main key is used on the main tab and the sub key on any other tab that reaches
            // here.
            int keyId = StorySelectSceneController.Instance.CurrentTab == StoryPartCategory.main ? MItemData.ItemIdStoryKeyMain : MItemData.ItemIdStoryKeySub;
            if (ItemManager.CountOwnItems(keyId) < 1)
            {
                if (StorySelectSceneController.Instance.CurrentTab == StoryPartCategory.main || StorySelectSceneController.Instance.CurrentTab == StoryPartCategory.sub)
                {
                    // Having no key of the needed kind shows the shortage popup for the current
                    // tab instead of the confirmation.
                    UpperViewManager.CreateAndShow(_pfKeyShortagePopup, UpperViewMode.Popup, UpperViewLayer.Popup).Initialize(StorySelectSceneController.Instance.CurrentTab);
                    return;
                }
            }
            StoryReleasePopup = UpperViewManager.CreateAndShow(_pfUseKeyPopup, UpperViewMode.Popup, UpperViewLayer.Popup, ()=>
            {
                _isPopupCreated = true;
            });
            // ReleaseStory is passed as the confirm action, so the release request is sent only
            // after the player confirms.
            StoryReleasePopup.Initialize(StorySelectSceneController.Instance.CurrentTab, ReleaseStory);
        }

        /// <summary>
        /// Picks the release API for the current tab. Other and events tabs send no request.
        /// </summary>
        private void ReleaseStory()
        {
            switch (StorySelectSceneController.Instance.CurrentTab)
            {
                case StoryPartCategory.main:
                    ReleaseStoryImpl<StoryReleaseApi>();
                    break;
                case StoryPartCategory.sub:
                    ReleaseStoryImpl<global::Quaritro.Story.Roman.RomanStoryReleaseApi>();
                    break;
                case StoryPartCategory.other:
                case StoryPartCategory.events:
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh TApi for each call and sends only this button's story id. On failure
        /// nothing changes and the button stays locked.
        /// </summary>
        void ReleaseStoryImpl<TApi>() where TApi : BaseStoryReleaseApi, new()
        {
            new TApi()
                .AddStoryId(StoryDto.m_story_id)
                .Connect<BaseDto>((suc, result) =>
                {
                    if (!suc)
                    {
                        return;
                    }
                    StorySelectSceneController.Instance.RefreshStoryKey();
                    // Enabling the Animator plays the unlock effect. The story starts from the end
                    // callback on the lock icon's AnimationEventCommon, so it begins only after
                    // the animation signals its end.
                    UnLockEffect.enabled = true;
                    LockIcon.GetComponent<AnimationEventCommon>().endCallback = () =>
                    {
                        StorySelectController.StartStory(StoryDto, _route.GetStorySelectParam());
                    };
                });
        }

        private bool IsCurrentPart(StoryPartCategory part)
        {
            return StorySelectSceneController.Instance.CurrentTab == part;
        }

        /// <summary>
        /// Follows the character id through the master route and stage tables to the matching user
        /// route DTO, then reports whether that route is complete. First requires a matching master
        /// row. A route that is not a StoryCharaRomanDto gives false.
        /// </summary>
        private bool IsEnoughToReleaseRoman()
        {
            if (_route is StoryCharaRomanDto)
            {
                StoryCharaRomanDto routeRoman = (StoryCharaRomanDto)_route;

                Quaritro.Model.MStoryRoute routeMain = new Quaritro.Model.MStoryRouteDataGetDao().Read<Quaritro.Model.MStoryRoute>()
                    .First(r => r.m_chara_id == routeRoman.m_chara_id);

                Quaritro.Model.MStoryStage stageMain = new Quaritro.Model.MStoryStageDataGetDao().Read<Quaritro.Model.MStoryStage>()
                    .First(s => s.m_story_stage_id == routeMain.m_story_stage_id);

                // Master data only supplies ids; the completion state comes from the loaded story
                // list's main series, stage and route DTOs.
                StorySeriesDto series = StorySelectSceneController.Instance.StoryListDto.story.main.series_list.Find(seriesDto => seriesDto.m_story_series_id == stageMain.m_story_series_id);
                StoryStageDto stage = series.stage_list.Find(stageDto => stageDto.m_story_stage_id == routeMain.m_story_stage_id);
                StoryRouteMainDto routeFound = stage.route_list.Find(routeDto => routeDto.m_story_route_id == routeMain.m_story_route_id);

                return routeFound.IsRouteComplete();
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a non-roman route. In that case a sub-tab click that fails the roman
        /// check shows no popup.
        /// </summary>
        private void ShowReleaseConditionStoryRoman()
        {
            if (!(_route is StoryCharaRomanDto))
                return;

            StoryCharaRomanDto routeRoman = (StoryCharaRomanDto)_route;

            Quaritro.Model.MStoryRoute routeMain = new Quaritro.Model.MStoryRouteDataGetDao().Read<Quaritro.Model.MStoryRoute>()
                    .First(r => r.m_chara_id == routeRoman.m_chara_id);

            Quaritro.Model.MStoryStage stageMain = new Quaritro.Model.MStoryStageDataGetDao().Read<Quaritro.Model.MStoryStage>()
                .First(s => s.m_story_stage_id == routeMain.m_story_stage_id);

            // The series master row supplies the series name for the message and the series id for
            // navigation.
            Quaritro.Model.MStorySeries seriesMain = new Quaritro.Model.MStorySeriesDataGetDao().Read<Quaritro.Model.MStorySeries>()
                .First(series => series.m_story_series_id == stageMain.m_story_series_id);

            string charaName = Quaritro.Model.MasterDataRepository.chara.FindAll().FirstOrDefault(d => d.m_chara_id == routeRoman.m_chara_id).chara_name; 

            ExternalTextController ext = SingletonBehaviour<ExternalTextController>.Instance;
            StorySecondReleaseConditonCell.CellData cellData = new StorySecondReleaseConditonCell.CellData(
                string.Format(ext.GetText("story_roman_release_popup_complete_latter_half_description"), seriesMain.name, charaName),
                ext.GetText("story_roman_release_popup_complete_latter_half_button"),
                false,
                () =>
                {
                    // The cell button opens story select at the character's main series, stage and
                    // route, where the player can complete it.
                    SceneTransitionManager.GotoScene(
                        SceneType.StorySelect,
                        new StorySelectParam(seriesMain.m_story_series_id, stageMain.m_story_stage_id, routeMain.m_story_route_id),
                        TransitionType.BgChange);
                }
            );

            UpperViewManager.CreateAndShow(_romanReleaseConditionPopup, UpperViewMode.Popup, UpperViewLayer.Popup).Initialize(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("story_roman_release_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("story_roman_release_popup_description"),
                cellData);
        }
    }
}
