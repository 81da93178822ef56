using System.Linq;
using DG.Tweening;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Story.Roman
{
	/// <summary>
	/// Switches between the sub (romance) character list and the episode list with fades.
	/// </summary>
	public class StoryRomanSelectController : StoryPartSelectControllerBase
	{
		[SerializeField]
		private CanvasGroup _charaCanvas;
		[SerializeField]
		private CanvasGroup _storyCanvas;
		[SerializeField]
		private StoryCharaListController _charaListController;
		[SerializeField]
		private Quaritro.Story.Main.StorySelect.StoryRouteController _storyListController;

		StoryPartRomanDto _dto;

		const float FadeTime = 0.3f;

		public static StoryRomanSelectController Instance { get; private set; }

		public System.Action onShowCharaSelect { private get; set; }

		public override void Initialize(StoryPartDtoBase dto)
		{
			// Both canvases start hidden; the display that is chosen turns on the one it needs.
			_charaCanvas.gameObject.SetActive(false);
			_storyCanvas.gameObject.SetActive(false);
			// The first instance to initialize stays as Instance; later ones do not replace it.
			if (Instance == null)
			{
				Instance = this;
			}
			_dto = (StoryPartRomanDto)dto;

			// A scene param on the sub tab with a character opens that character's episodes.
			if (SceneTransitionManager.currentSceneParam is StorySelectParam)
			{
				var param = (StorySelectParam)SceneTransitionManager.currentSceneParam;
				if (param.CurrentTab == StoryPartCategory.sub && param.CharaId != 0)
				{
					// FirstOrDefault gives null for a character not in the list, and
					// DisplayStorySelect then only reports an error.
					DisplayStorySelect(_dto.story_chara_list.FirstOrDefault(route => route.m_chara_id == param.CharaId));
					return;
				}
			}
			DisplayCharacterSelect();
		}

		public void DisplayCharacterSelect()
		{
			if (_dto == null || _dto.story_chara_list == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is empty, could not display chara list.");
				return;
			}
			_charaCanvas.gameObject.SetActive(true);
			_storyCanvas.gameObject.SetActive(false);

			// The list is filled, faded in and reported only after the story canvas has faded out.
			// The scene status is set at once.
			_storyCanvas.DOFade(0, FadeTime).OnComplete(() =>
			{
				_charaListController.SetItemList(_dto.story_chara_list.Select(x => (StoryRouteDtoBase)x).ToList());
				_charaCanvas.DOFade(1, FadeTime);
				onShowCharaSelect?.Invoke();
			});
			StorySelectSceneController.Instance.CurrentDisplay = StorySelectSceneController.DisplayStatus.RomanCharacter;
			StorySelectSceneController.Instance.ReturnStatus = StorySelectSceneController.DisplayStatus.Home;
		}

		public void DisplayStorySelect(StoryRouteDtoBase data)
		{
			if (_dto == null || _dto.story_chara_list == null || data == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is empty, could not display story list.");
				return;
			}
			// The story canvas is switched on only after the character canvas reaches alpha 0.
			_charaCanvas.DOFade(0, FadeTime).OnComplete(() =>
			{
				_storyCanvas.gameObject.SetActive(true);
				_charaCanvas.gameObject.SetActive(false);
				_storyListController.Initialize(_dto.story_chara_list.Select(x => (StoryRouteDtoBase)x).ToList(), data);
				_storyCanvas.DOFade(1, FadeTime);
			});
			// Back from the episode list leads to the character list, and back from that leads
			// home.
			StorySelectSceneController.Instance.CurrentDisplay = StorySelectSceneController.DisplayStatus.RomanStory;
			StorySelectSceneController.Instance.ReturnStatus = StorySelectSceneController.DisplayStatus.RomanCharacter;
		}
	}
}
