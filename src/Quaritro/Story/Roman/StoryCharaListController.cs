using System.Collections.Generic;
using Quaritro.Story.Campaign;
using Quaritro.Story.Card;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Story.Roman
{
	/// <summary>
	/// The character list of the sub, other and campaign tabs: one button per route, copied from
	/// a hidden template. Tapping a released character opens its stories on the current tab.
	/// </summary>
	public class StoryCharaListController : MonoBehaviour
	{
		[SerializeField]
		private Button _charaButton;

		private List<Button> _buttons = new List<Button>();

		public void SetItemList(List<StoryRouteDtoBase> routeList)
		{
			foreach (var button in _buttons)
			{
				Destroy(button.gameObject);
			}
			_buttons.Clear();

			foreach (var route in routeList)
			{
				var button = Instantiate(_charaButton, _charaButton.transform.parent);
				button.gameObject.SetActive(true);
				var label = button.GetComponentInChildren<Text>();
				if (label != null && route.MCharaDetail != null)
				{
					label.text = route.MCharaDetail.first_name;
				}
				button.interactable = route.release_flag;
				var selected = route;
				button.onClick.AddListener(() => OnSelect(selected));
				_buttons.Add(button);
			}
			_charaButton.gameObject.SetActive(false);
		}

		private void OnSelect(StoryRouteDtoBase route)
		{
			switch (StorySelectSceneController.Instance.CurrentTab)
			{
				case StoryPartCategory.sub:
					StoryRomanSelectController.Instance.DisplayStorySelect(route);
					break;
				case StoryPartCategory.other:
					StoryCardSelectController.Instance.OnSelectCharacter(route);
					break;
				case StoryPartCategory.campaign:
					StoryCampaignSelectController.Instance.DisplayStorySelect(route);
					break;
			}
		}
	}
}
