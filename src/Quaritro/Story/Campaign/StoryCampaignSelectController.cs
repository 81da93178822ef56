/*
 * Switches the campaign page between a character list and that character's story routes.
 * Initialize checks that the DTO is a campaign DTO. It then either restores a character from the
 * scene parameter or shows the character list. Each display method fades one canvas out and then
 * fills the other and fades it in. It also updates the scene controller's current and return
 * status right away, so back navigation follows the newest view.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Story.Campaign
{
	public class StoryCampaignSelectController : StoryPartSelectControllerBase
	{
		[SerializeField]
		private CanvasGroup _charaCanvas;
		[SerializeField]
		private CanvasGroup _storyCanvas;
		[SerializeField]
		private Quaritro.Story.Roman.StoryCharaListController _charaListController;
		[SerializeField]
		private Quaritro.Story.Main.StorySelect.StoryRouteController _storyListController;

		/// <summary>
		/// Set by Initialize, and read by both display methods, which return early if it or its
		/// list is null.
		/// </summary>
		StoryCampaignCharaDto _dto;

		float _fadeDuration = 0.3f;

		public static StoryCampaignSelectController Instance { get; private set; }

		public System.Action onShowCharaSelect { private get; set; }

		/// <summary>
		/// Both canvases start hidden. If validation fails, the scene goes back to story select and
		/// neither canvas is shown.
		/// </summary>
		public override void Initialize(StoryPartDtoBase dto)
		{
			_charaCanvas.gameObject.SetActive(false);
			_storyCanvas.gameObject.SetActive(false);
			// Only the first initialized controller becomes Instance; later calls keep that
			// reference.
			if (Instance == null)
			{
				Instance = this;
			}
			// The exact type is compared, so a subclass of StoryCampaignCharaDto is rejected as
			// well.
			if (dto == null || dto.GetType() != typeof(StoryCampaignCharaDto))
			{
				ErrorReportApi.SendClientErrorReport($"dto type is {dto?.GetType()}, could not initialize story list.");
				SceneTransitionManager.GotoScene(SceneType.StorySelect);
				return;
			}
			_dto = dto as StoryCampaignCharaDto;

			if (SceneTransitionManager.currentSceneParam != null && SceneTransitionManager.currentSceneParam.GetType() == typeof(StoryCampaignSelectParam))
			{
				var param = (StoryCampaignSelectParam)SceneTransitionManager.currentSceneParam;
				// A CharaId of 0 means no character to restore. If no route matches,
				// FirstOrDefault passes null and DisplayStorySelect reports it and shows nothing.
				if (param.CurrentTab == StoryPartCategory.campaign && param.CharaId != 0)
				{
					DisplayStorySelect(_dto.story_chara_list.FirstOrDefault(route => route.m_chara_id == param.CharaId));
					return;
				}
			}
			DisplayCharaSelect();
		}

		public void DisplayCharaSelect()
		{
			// Fade-out of the story canvas is started even when that canvas is already hidden; its
			// completion is what fills the list and fades the characters in.
			if (_dto == null || _dto.story_chara_list == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is empty, could not display chara list.");
				return;
			}
			_charaCanvas.gameObject.SetActive(true);
			_storyCanvas.gameObject.SetActive(false);

			_storyCanvas.DOFade(0, _fadeDuration).OnComplete(() =>
			{
				_charaListController.SetItemList(_dto.story_chara_list.Select(x => (StoryRouteDtoBase)x).ToList());
				_charaCanvas.DOFade(1, _fadeDuration);
				onShowCharaSelect?.Invoke();
			});
			// The status is set at once, before the fade ends, and Back from this list returns to
			// Home.
			StorySelectSceneController.Instance.CurrentDisplay = StorySelectSceneController.DisplayStatus.CampaignCharactor;
			StorySelectSceneController.Instance.ReturnStatus = StorySelectSceneController.DisplayStatus.Home;
		}

		/// <summary>
		/// The route controller receives the whole character list plus the chosen entry, and it is
		/// initialized only after the character canvas has faded out.
		/// </summary>
		public void DisplayStorySelect(StoryRouteDtoBase data)
		{
			if (_dto == null || _dto.story_chara_list == null || data == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is empty, could not display story list.");
				return;
			}
			_charaCanvas.DOFade(0, _fadeDuration).OnComplete(() =>
			{
				_storyCanvas.gameObject.SetActive(true);
				_charaCanvas.gameObject.SetActive(false);
				_storyListController.Initialize(_dto.story_chara_list.Select(x => (StoryRouteDtoBase)x).ToList(), data);
				_storyCanvas.DOFade(1, _fadeDuration);
			});
			// Back from a story list returns to the campaign character list.
			StorySelectSceneController.Instance.CurrentDisplay = StorySelectSceneController.DisplayStatus.CampaignStory;
			StorySelectSceneController.Instance.ReturnStatus = StorySelectSceneController.DisplayStatus.CampaignCharactor;
		}
	}
}
