/*
 * Drives the "other" story page, which has Card and Quest tabs. Each tab has a character list and
 * a story route list. Initialize restores the tab and the character from a StorySelectParam when
 * one targets this page; otherwise it opens the first tab's character list. Tab changes go through
 * OnSelectTab, which updates _currentSmallTab and the scene controller's display status, and then
 * refreshes the navigator. The character and route views swap with 0.3 s fades. The current tab
 * decides which DTO list feeds each view.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Story.Card
{
	public class StoryCardSelectController : StoryPartSelectControllerBase
	{
		[SerializeField]
		CanvasGroup _charaSelect;

		[SerializeField]
		CanvasGroup _storySelect;

		[SerializeField]
		Quaritro.Story.Roman.StoryCharaListController _storyCharaListController;

		[SerializeField]
		List<CharacterListTab> _tabs = null;

		StoryPartOtherDto _dto;
		StoryOtherCategory _currentSmallTab;

		const float FadeTime = 0.3f;

		public static StoryCardSelectController Instance { get; private set; }

		/// <summary>
		/// Write-only forwarders to the scene controller's status, which needs that controller's
		/// Instance to exist.
		/// </summary>
		public StorySelectSceneController.DisplayStatus ReturnStatus { set => StorySelectSceneController.Instance.ReturnStatus = value; }

		public StorySelectSceneController.DisplayStatus CurrentDisplay { set => StorySelectSceneController.Instance.CurrentDisplay = value; }

		public StoryOtherCategory CurrentSmallTab {
			get {
				return _currentSmallTab;
			}
		}

		public System.Action onShowCharaSelect { private get; set; }

		/// <summary>
		/// The direct cast throws for any DTO that is not a StoryPartOtherDto.
		/// </summary>
		public override void Initialize(StoryPartDtoBase dto)
		{
			if (Instance == null)
			{
				Instance = this;
			}
			_dto = (StoryPartOtherDto)dto;

			if (SceneTransitionManager.currentSceneParam != null && SceneTransitionManager.currentSceneParam is StorySelectParam)
			{
				if (((StorySelectParam)SceneTransitionManager.currentSceneParam).CurrentTab == StoryPartCategory.other)
				{
					var p = (StorySelectParam)SceneTransitionManager.currentSceneParam;
					_currentSmallTab = p.CurrentSmallTab;
					// The restored tab index is also the tab's position in _tabs.
					InitializeTabs((int)_currentSmallTab);
					if (p.CharaId == 0)
					{
						CurrentDisplay = StorySelectSceneController.DisplayStatus.CardCharacter;
						ReturnStatus = StorySelectSceneController.DisplayStatus.Home;
						DisplayCharacterSelect();
						return;
					}
					// First throws if the saved character is missing from the tab's list. A tab
					// that is neither Card nor Quest shows nothing here.
					switch (_currentSmallTab)
					{
						case StoryOtherCategory.Card:
							DisplayStoryItemSelect(_dto.card.story_chara_list.First(r => r.m_chara_id == p.CharaId));
							break;
						case StoryOtherCategory.Quest:
							DisplayStoryItemSelect(_dto.quest.story_chara_list.First(r => r.m_chara_id == p.CharaId));
							break;
					}
					return;
				}
			}
			CurrentDisplay = StorySelectSceneController.DisplayStatus.CardCharacter;
			ReturnStatus = StorySelectSceneController.DisplayStatus.Home;
			InitializeTabs();
			DisplayCharacterSelect();
		}

		/// <summary>
		/// The status is updated before the fade. DisplayStoryItemSelect sets the same values again
		/// once the fade completes.
		/// </summary>
		public void OnSelectCharacter(StoryRouteDtoBase data)
		{
			switch (_currentSmallTab)
			{
				case StoryOtherCategory.Card:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.CardStory;
					ReturnStatus = StorySelectSceneController.DisplayStatus.CardCharacter;
					break;
				case StoryOtherCategory.Quest:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.QuestStory;
					ReturnStatus = StorySelectSceneController.DisplayStatus.QuestCharacter;
					break;
			}
			_charaSelect.DOFade(0, FadeTime).OnComplete(() =>
			{
				DisplayStoryItemSelect(data);
			}).Play();
		}

		void DisplayStoryItemSelect(StoryRouteDtoBase data)
		{
			_charaSelect.gameObject.SetActive(false);
			_storySelect.gameObject.SetActive(true);

			// The route controller must sit on the same object as the story canvas group.
			var script = _storySelect.GetComponent<Quaritro.Story.Main.StorySelect.StoryRouteController>();
			switch (_currentSmallTab)
			{
				case StoryOtherCategory.Card:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.CardStory;
					ReturnStatus = StorySelectSceneController.DisplayStatus.CardCharacter;
					script.Initialize(_dto.card.story_chara_list.Select(dto => (StoryRouteDtoBase)dto).ToList(), data);
					break;
				case StoryOtherCategory.Quest:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.QuestStory;
					ReturnStatus = StorySelectSceneController.DisplayStatus.QuestCharacter;
					script.Initialize(_dto.quest.story_chara_list.Select(dto => (StoryRouteDtoBase)dto).ToList(), data);
					break;
			}
			_storySelect.DOFade(1, FadeTime);
		}

		/// <summary>
		/// The route list is built from the tab that is current when the call is made, before the
		/// fade. Any other category falls back to the card list.
		/// </summary>
		public void DisplayCharacterSelect()
		{
			List<StoryRouteDtoBase> storyRouteList;
			switch (_currentSmallTab)
			{
				case StoryOtherCategory.Card:
					storyRouteList = _dto.card.story_chara_list.Select(dto => (StoryRouteDtoBase)dto).ToList();
					break;
				case StoryOtherCategory.Quest:
					storyRouteList = _dto.quest.story_chara_list.Select(dto => (StoryRouteDtoBase)dto).ToList();
					break;
				default:
					storyRouteList = _dto.card.story_chara_list.Select(dto => (StoryRouteDtoBase)dto).ToList();
					break;
			}
			_charaSelect.gameObject.SetActive(true);
			_storySelect.gameObject.SetActive(false);
			// The story canvas fades out while already hidden; its completion callback fills the
			// character list and fades it in.
			_storySelect.DOFade(0, FadeTime).OnComplete(() =>
			{
				_storyCharaListController.SetItemList(storyRouteList);
				_charaSelect.DOFade(1, FadeTime).Play();
				onShowCharaSelect?.Invoke();
			}).Play();
		}

		/// <summary>
		/// Needs at least two tabs. It adds new listeners on every call, so calling it more than
		/// once would stack handlers.
		/// </summary>
		void InitializeTabs(int index = 0)
		{
			OnSelectTab(index);
			_tabs[0].AddListener(() =>
			{
				OnSelectTab(0);
				DisplayCharacterSelect();
			});
			_tabs[1].AddListener(() =>
			{
				OnSelectTab(1);
				DisplayCharacterSelect();
			});
		}

		/// <summary>
		/// Tab position is cast to StoryOtherCategory, so _tabs must follow the enum order. The
		/// navigator is refreshed after the status changes, so it reads the new value.
		/// </summary>
		void OnSelectTab(int index = 0)
		{
			_tabs.ForEach(t => t.Active = false);
			_tabs[index].Active = true;
			SetCurrentSmallTab((StoryOtherCategory)index);
			StorySelectSceneController.Instance.RefreshNavigator();
		}

		void SetCurrentSmallTab(StoryOtherCategory category)
		{
			_currentSmallTab = category;
			switch (category)
			{
				case StoryOtherCategory.Card:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.CardCharacter;
					break;
				case StoryOtherCategory.Quest:
					CurrentDisplay = StorySelectSceneController.DisplayStatus.QuestCharacter;
					break;
			}
		}
	}
}
