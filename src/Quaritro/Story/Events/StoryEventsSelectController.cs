/*
 * Switches the event area of the story select scene between a list of events and the story routes
 * of one chosen event, fading each panel in or out with DOTween. Initialize stores the events DTO
 * and picks the first view. If the current scene parameter is a StorySelectParam for the events
 * tab, and its sub route exists in master data, it opens that route's event at once; otherwise it
 * shows the event list. Every view change also writes CurrentDisplay and ReturnStatus through to
 * StorySelectSceneController.Instance, so the scene knows what to go back to. StorySelectParam is
 * the scene parameter that carries the sub route id.
 */
using System.Linq;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;

namespace Quaritro.Story.Events
{
    public class StoryEventsSelectController : StoryPartSelectControllerBase
    {
        [SerializeField] private CanvasGroup _eventSelect;
        [SerializeField] private CanvasGroup _storySelect;

        [SerializeField] private GameObject _noEventLabel;

        private StoryPartEventsDto _dto;
        private StorySeasonListController _eventListController;

        private const float FadeTime = 0.3f;
        
        /// <summary>
        /// Set by the first Initialize only; later instances leave it pointing at the first one.
        /// </summary>
        public static StoryEventsSelectController Instance { get; private set; }

        /// <summary>
        /// Write-only pass-through: this and CurrentDisplay keep no state of their own and forward
        /// to the scene controller, which must already exist when they are set.
        /// </summary>
        public StorySelectSceneController.DisplayStatus ReturnStatus
        {
            set { StorySelectSceneController.Instance.ReturnStatus = value; }
        }

        public StorySelectSceneController.DisplayStatus CurrentDisplay
        {
            set { StorySelectSceneController.Instance.CurrentDisplay = value; }
        }

        public override void Initialize(StoryPartDtoBase dto)
        {
            if (Instance == null)
            {
                Instance = this;
            }
            
            // The cast throws InvalidCastException if the base DTO belongs to another part type.
            _dto = (StoryPartEventsDto)dto;

            _eventListController = _eventSelect.gameObject.GetComponent<StorySeasonListController>();

            
            if (RALDATOR.UpperView.SceneTransitionManager.currentSceneParam != null && RALDATOR.UpperView.SceneTransitionManager.currentSceneParam is StorySelectParam)
            {
                var param = (StorySelectParam)RALDATOR.UpperView.SceneTransitionManager.currentSceneParam;
                // FirstOrDefault yields null when no master row has this sub route id, and that
                // sends the flow to the event list below.
                var subStoryRoute = MasterDataRepository.subStoryRoute.FindAll().FirstOrDefault(x => x.m_sub_story_route_id == param.SubRouteId);
                // All three checks must pass to open a route directly; a SubRouteId of 0, an id
                // missing from master data, or any tab other than events falls back to the event
                // list.
                if (param.CurrentTab == StoryPartCategory.events && param.SubRouteId != 0 && subStoryRoute != null)
                {
                    CurrentDisplay = StorySelectSceneController.DisplayStatus.EventStory;
                    ReturnStatus = StorySelectSceneController.DisplayStatus.EventSeries;
                    
                    // The route's m_fes_id is the event id that DisplayStoryItemSelect matches
                    // against m_event_id.
                    DisplayStoryItemSelect(subStoryRoute.m_fes_id);
                }
                else
                {
                    CurrentDisplay = StorySelectSceneController.DisplayStatus.EventSeries;
                    ReturnStatus = StorySelectSceneController.DisplayStatus.Home;

                    DisplayEventSelect();
                }
            }
            else
            {
                CurrentDisplay = StorySelectSceneController.DisplayStatus.EventSeries;
                ReturnStatus = StorySelectSceneController.DisplayStatus.Home;

                DisplayEventSelect();
            }
        }


        public void DisplayEventSelect()
        {
            _eventSelect.gameObject.SetActive(true);
            _storySelect.gameObject.SetActive(false);

            // With no events the list panel is hidden again and only the no-event label shows;
            // with events the list is rebuilt and faded in.
            if (_dto.event_list != null && _dto.event_list.Count > 0)
            {
                _eventListController.Initialize(_dto.event_list.Select(e => (IStorySeries)e).ToList(), OnSelectEvent);
                _eventSelect.DOFade(1, FadeTime).Play();
            }
            else
            {
                _eventSelect.gameObject.SetActive(false);
            }

            _noEventLabel.SetActive(_dto.event_list == null || _dto.event_list.Count == 0);
        }

        public void DisplayStoryItemSelect(int mEventId)
        {
            // Every event is handed over as a route so the route controller gets the whole set,
            // with the matching one as the selection; Find yields null when no event has that id.
            var routeList = _dto.event_list.Select(r => (StoryRouteDtoBase)r).ToList();
            var selectedEvent = _dto.event_list.Find(r => r.m_event_id == mEventId);

            _eventSelect.gameObject.SetActive(false);
            _storySelect.gameObject.SetActive(true);

            _storySelect.gameObject.GetComponent<Main.StorySelect.StoryRouteController>().Initialize(routeList, selectedEvent);
            _storySelect.DOFade(1, FadeTime).Play();
        }

        public void BackToEventSelect()
        {
            CurrentDisplay = StorySelectSceneController.DisplayStatus.EventSeries;
            ReturnStatus = StorySelectSceneController.DisplayStatus.Home;

            // Fades the story panel out first and rebuilds the event list only when the tween
            // completes, so the two panels are not active together.
            _storySelect.DOFade(0, FadeTime).OnComplete(() => DisplayEventSelect()).Play();
        }

        private void OnSelectEvent(IStorySeries series)
        {
            CurrentDisplay = StorySelectSceneController.DisplayStatus.EventStory;
            ReturnStatus = StorySelectSceneController.DisplayStatus.EventSeries;

            // series.SeriesId is used as the event id for the route lookup, so for events it has
            // to equal m_event_id.
            _eventSelect.DOFade(0, FadeTime).OnComplete(() => DisplayStoryItemSelect(series.SeriesId)).Play();
        }
    }

    public struct StorySelectParam : IStorySelectParam
    {
        public int SubRouteId;
        public StoryPartCategory CurrentTab;

        /// <summary>
        /// This constructor always sets the tab to events, so Initialize takes the direct-route
        /// branch whenever the id is nonzero and found in master data.
        /// </summary>
        public StorySelectParam(int subRoute)
        {
            SubRouteId = subRoute;
            CurrentTab = StoryPartCategory.events;
        }

        public StoryPartCategory GetCurrentStoryPart()
        {
            return CurrentTab;
        }
    }
}
