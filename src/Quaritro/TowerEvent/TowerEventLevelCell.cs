/*
 * Draws one tower floor: its name, its locked, current or cleared state, two grids of bonus icons
 * for clear and drop rewards, and a button. The button either shows the unreleased message or
 * follows the floor's URL scheme. SwitchBonus chooses which bonus grid is visible, and the
 * serialized button info list restyles the current-floor base by stage type. PlayUnlockEffect runs
 * the unlock animation and hides the lock overlay when the animation reports its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Fes;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
	public class TowerEventLevelCell : MonoBehaviour
	{
		[SerializeField]
		private Text _clearTitleText;

		[SerializeField]
		private Text _currentTitleText;

		[SerializeField]
		private Text _bonusTitleText;

		[SerializeField]
		private Image _currentFloorBaseImage;

		[SerializeField]
		private Button _floorLevelButton;

		[SerializeField]
		private GameObject _currentFloorObject;

		[SerializeField]
		private GameObject _lockFloorObject;

		[SerializeField]
		private GameObject _clearFloorObject;

		[SerializeField]
		private Transform _clearBonusGrid;

		[SerializeField]
		private Transform _dropBonusGrid;

		[SerializeField]
		private BonusIcon _bonusItemPrototype;

		[SerializeField]
		private Animator _unlockEffect;

		[SerializeField]
		private AnimationEventCommon _animEvent;

		[SerializeField]
		private List<LevelButtonInfo> _levelButtonInfo;

		public void DrawData(TowerEventLevelData levelData, Action<GiveBonus> onClick)
		{
			// Both bonus lists must be non-null as well; if either is missing, an error is
			// reported and nothing is drawn.
			if (levelData == null || levelData.clear_bonus_list == null || levelData.drop_bonus_list == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is null, so could not draw scroll.");
				return;
			}
			_clearTitleText.text = levelData.name;
			_currentTitleText.text = levelData.name;
			// The lock also stays visible on released floors whose is_display_clear_effect is set,
			// so it can remain until the end callback of PlayUnlockEffect hides it.
			_lockFloorObject.SetActive(!levelData.is_release || levelData.is_display_clear_effect);
			_currentFloorObject.SetActive(!levelData.is_clear);
			_clearFloorObject.SetActive(levelData.is_clear);
			// The prototype is hidden so only the cloned icons show; InstantiateBonus activates
			// each clone.
			_bonusItemPrototype.gameObject.SetActive(value: false);
			foreach (Transform item in _clearBonusGrid)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			foreach (Transform item in _dropBonusGrid)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			foreach (GiveBonus clearBonus in levelData.clear_bonus_list)
			{
				InstantiateBonus(clearBonus, _clearBonusGrid, onClick);
			}
			foreach (GiveBonus dropBonus in levelData.drop_bonus_list)
			{
				InstantiateBonus(dropBonus, _dropBonusGrid, onClick);
			}
			_floorLevelButton.onClick.RemoveAllListeners();
			// Reads is_release at click time from the levelData captured when the cell was drawn.
			_floorLevelButton.onClick.AddListener(delegate
			{
				if (!levelData.is_release)
				{
					AlertManager.ShowConfirmAlertClose(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), levelData.unrelease_message, null);
				}
				else
				{
					UrlSchemeController.ActionUrlScheme(levelData.url_scheme, null);
				}
			});
			// Matched by stage type; with no match, the sprite and title color keep their previous
			// values.
			LevelButtonInfo levelButtonInfo = _levelButtonInfo.FirstOrDefault((LevelButtonInfo d) => d.stageType == levelData.stageType);
			if (levelButtonInfo != null)
			{
				_currentFloorBaseImage.sprite = levelButtonInfo.buttonBase;
				_currentTitleText.color = levelButtonInfo.textColor;
			}
		}

		public void SwitchBonus(bool isClear)
		{
			// Exactly one of the two grids is visible, with the matching title text.
			_clearBonusGrid.gameObject.SetActive(isClear);
			_dropBonusGrid.gameObject.SetActive(!isClear);
			_bonusTitleText.text = (isClear ? SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_clear_bonus_title_label") : SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_drop_bonus_title_label"));
		}

		private void InstantiateBonus(GiveBonus bonusData, Transform parent, Action<GiveBonus> onClick)
		{
			// Null entries are reported and skipped, and the other bonuses in the list are still
			// drawn.
			if (bonusData == null)
			{
				ErrorReportApi.SendClientErrorReport("bonus data is null, so could not draw item icon.");
				return;
			}
			// Each clone is shown at half scale and drawn by a coroutine running on this cell; its
			// click passes that bonus back to onClick.
			BonusIcon bonusItem = UnityEngine.Object.Instantiate(_bonusItemPrototype, parent);
			(bonusItem.GetComponent<RectTransform>() as Transform).localScale = new Vector2(0.5f, 0.5f);
			bonusItem.gameObject.SetActive(value: true);
			StartCoroutine(bonusItem.DrawData(bonusData, false, false, true, delegate
			{
				onClick(bonusData);
			}));
		}

		public void PlayUnlockEffect(Action onAnimationEnd)
		{
			// Enabling the Animator starts the effect. Assigning endCallback replaces any earlier
			// callback, and the lock overlay is hidden only when the animation event fires.
			_unlockEffect.enabled = true;
			_animEvent.endCallback = delegate
			{
				_lockFloorObject.SetActive(value: false);
				onAnimationEnd?.Invoke();
			};
		}
	}
}
