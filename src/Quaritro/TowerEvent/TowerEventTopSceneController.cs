/*
 * Builds the tower event top screen from server data. OnEnterScene reads the event id from the
 * scene parameter, fetches a FesTopDto and checks that the required parts are present. It then
 * fills the texts, item cells, ranking labels and player balloons, creates one cell per floor, and
 * computes a scroll position for each tower. When the server asks for a clear effect, the unlock
 * animation and scroll tween are stored in _onAppearScene, and OnAppearScene runs them after any
 * server popups close; a tap blocker stays on until then. SwitchBonus toggles every floor cell
 * between two bonus views, and UpdateItemCount refreshes item counts after an exchange popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.EventRanking;
using Quaritro.Fes;
using Quaritro.FriendList;
using Quaritro.Model;
using Quaritro.Shop;
using Quaritro.UI;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
	public class TowerEventTopSceneController : SceneControllerBase
	{
		[SerializeField]
		private Text _endDateText;

		[SerializeField]
		private Text _gemCountText;

		[SerializeField]
		private Text _eventButtonText;

		[SerializeField]
		private Text _floorRankingText;

		[SerializeField]
		private Text _rankingTitleText;

		[SerializeField]
		private Text _pointRankingText;

		[SerializeField]
		private Text _bonusButtonText;

		[SerializeField]
		private Text _floorNumberText;

		[SerializeField]
		private Image _bonusButtonImage;

		[SerializeField]
		private Button _gemShopButton;

		[SerializeField]
		private Button _eventItemButton;

		[SerializeField]
		private Button _floorRankingButton;

		[SerializeField]
		private Button _pointRankingButton;

		[SerializeField]
		private Button _playerDetailButton;

		[SerializeField]
		private Button _helpPopupButton;

		[SerializeField]
		private Button _floorBonusButton;

		[SerializeField]
		private GameObject _eventEndObject;

		[SerializeField]
		private GameObject _tapBlockCollider;

		[SerializeField]
		private Transform _eventItemGrid;

		[SerializeField]
		private Transform _floorLevelGrid;

		[SerializeField]
		private Transform _playerBalloonGrid;

		[SerializeField]
		private ScrollRect _levelScrollRect;

		[SerializeField]
		private SlicedGauge _currentFloorGauge;

		[SerializeField]
		private TowerEventItemCell _eventItemPrototype;

		[SerializeField]
		private TowerEventBalloonCell _leftBalloonPrototype;

		[SerializeField]
		private TowerEventBalloonCell _rightBalloonPrototype;

		[SerializeField]
		private TowerEventLevelCell _floorLevelPrototype;

		[SerializeField]
		private TowerEventDetailPopupController _playerDetailPopup;

		[SerializeField]
		private TowerEventCharacterCommentController _commentController;

		[SerializeField]
		private CardDetailController _cardDetailPopup;

		[SerializeField]
		private LpSpGaugeController _staminaGaugeController;

		/// <summary>
		/// Response fetched on entry and read by every later handler; OnAppearScene checks it for
		/// null before use.
		/// </summary>
		private FesTopDto _towerEventDto;

		/// <summary>
		/// Starts false, and SwitchBonus flips it on each call, so the call at the end of
		/// OnEnterScene makes it true.
		/// </summary>
		private bool _isShowClear;

		//Action to run once the scene has appeared
		private Action _onAppearScene;

		/// <summary>
		/// Item cells created from the special button's item ids, kept so UpdateItemCount can
		/// refresh their counts.
		/// </summary>
		private List<TowerEventItemCell> _eventItemList;

		public override IEnumerator OnEnterScene()
		{
			yield return base.OnEnterScene();
			// Without a parameter the event id is unknown, so the error is reported and the player
			// is sent home.
			if (SceneTransitionManager.currentSceneParam == null)
			{
				ErrorReportApi.SendClientErrorReport("scene parameter is null, so could not enter tower event top.");
				SceneTransitionManager.GotoScene(SceneType.Home);
			}
			else
			{
				TowerEventTopSceneParameter towerEventTopParameter = (TowerEventTopSceneParameter)SceneTransitionManager.currentSceneParam;
				// Event master data is cached only when nothing is cached yet or the cached data
				// belongs to another event id.
				if (SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes == null || SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id != towerEventTopParameter.mFesId)
				{
					SingletonBehaviour<ContentsDataManager>.Instance.CacheMFesDataIfNull(towerEventTopParameter.mFesId);
				}
				bool isSuccess = false;
				yield return new FesTopApi(towerEventTopParameter.mFesId).ConnectAndWait<FesTopDto>(delegate(bool s, FesTopDto d)
				{
					isSuccess = s;
					_towerEventDto = d;
				});
				// On a failed request the coroutine stops here and leaves the screen undrawn.
				if (!isSuccess || _towerEventDto == null)
				{
					yield break;
				}
				// The fields checked here are dereferenced below without further checks, so if any
				// is missing the error is reported and the player goes home.
				if (_towerEventDto.fes_info == null || !_towerEventDto.fes_info.play_end_date.HasValue || _towerEventDto.fes_info.special_button_info == null || _towerEventDto.fes_info.special_button_info.m_item_id_list == null || _towerEventDto.tower_status == null || _towerEventDto.detail_player_list == null || _towerEventDto.tower_list == null)
				{
					ErrorReportApi.SendClientErrorReport("necessary data is null, so could not draw tower event top.");
					SceneTransitionManager.GotoScene(SceneType.Home);
					yield break;
				}
				// The background name uses the event id padded to two digits, so id 7 gives
				// fes/Bg_Event_07.png. The image is applied to the scene SpriteRenderer whose
				// object is named Background.
				yield return BackgroundImageManager.Instance.DownloadAndSetBackground(string.Format("fes/Bg_Event_{0:D2}.png", _towerEventDto.fes_info.m_fes_id), FindObjectsOfType<SpriteRenderer>().First((SpriteRenderer x) => x.gameObject.name.Equals("Background")));
				// The comment panel is shown and initialized only when at least one comment
				// exists.
				bool isActiveComment = _towerEventDto.tower_comment_list != null && _towerEventDto.tower_comment_list.Count > 0;
				_commentController.gameObject.SetActive(isActiveComment);
				if (isActiveComment)
				{
					yield return StartCoroutine(_commentController.Initialize(_towerEventDto.tower_comment_list));
				}
				NavigationController.Instance.SetBackButtonCallback(delegate
				{
					SceneTransitionManager.GotoScene(SceneType.Home);
				});
				// The end date is formatted with a date format string taken from external text.
				_endDateText.text = _towerEventDto.fes_info.play_end_date.Value.ToString(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_end_date_text_label"));
				_gemCountText.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);
				_gemShopButton.onClick.AddSingleListener(delegate
				{
					ShopListSceneParams param = new ShopListSceneParams(ShopDisplayType.charge_gem, null);
					SceneTransitionManager.GotoScene(SceneType.ShopList, param);
				});
				_eventButtonText.text = _towerEventDto.fes_info.special_button_info.button_text;
				_eventItemButton.onClick.AddSingleListener(delegate
				{
					// Item counts are refreshed only when the opened link was a shop exchange
					// popup, because an exchange can change them.
					UrlSchemeController.ActionUrlScheme(_towerEventDto.fes_info.special_button_info.url_scheme, delegate(UrlSchemeController.LinkType linkType)
					{
						if (linkType == UrlSchemeController.LinkType.shopExchangePopup)
						{
							UpdateItemCount();
						}
					});
				});
				_eventItemPrototype.gameObject.SetActive(false);
				// Removes cells left from an earlier build before new ones are created; the
				// balloon and floor grids are cleared the same way.
				foreach (Transform item in _eventItemGrid)
				{
					Destroy(item.gameObject);
				}
				_eventItemList = new List<TowerEventItemCell>();
				foreach (int itemId in _towerEventDto.fes_info.special_button_info.m_item_id_list)
				{
					// Item ids of zero or less are skipped, so the grid can hold fewer cells than
					// the id list has entries.
					if (itemId > 0)
					{
						TowerEventItemCell itemCell = UnityEngine.Object.Instantiate(_eventItemPrototype, _eventItemGrid);
						itemCell.gameObject.SetActive(true);
						itemCell.DrawData(itemId);
						_eventItemList.Add(itemCell);
					}
				}
				_rankingTitleText.text = _towerEventDto.tower_status.clear_level.ToString();
				// With clear_level 0 or less the title is hidden and "unranked" is shown. If
				// floors are cleared but level_rank is 0 or less, the aggregating text is shown.
				// Otherwise the rank is shown with separators, so 1234 becomes 1,234.
				if (_towerEventDto.tower_status.clear_level <= 0)
				{
					_rankingTitleText.gameObject.SetActive(false);
					_floorRankingText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("event_ranking_unranked_text");
				}
				else if (_towerEventDto.tower_status.level_rank <= 0)
				{
					_floorRankingText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("event_top_ranking_in_aggregate");
				}
				else
				{
					_floorRankingText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("event_ranking_ranking_bonus_ranking"), StringUtil.CreateCommaSeparatedNumber(_towerEventDto.tower_status.level_rank));
				}
				_floorRankingButton.onClick.AddSingleListener(delegate
				{
					SceneParam param = new SceneParam(TabType.TowerEventRanking);
					SceneTransitionManager.GotoScene(SceneType.EventRanking, param);
				});
				// The point ranking uses the same three cases, keyed on fes_point and fes_rank.
				if (_towerEventDto.fes_status.fes_point <= 0)
				{
					_pointRankingText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("event_ranking_unranked_text");
				}
				else if (_towerEventDto.fes_status.fes_rank <= 0)
				{
					_pointRankingText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("event_top_ranking_in_aggregate");
				}
				else
				{
					_pointRankingText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("event_ranking_ranking_bonus_ranking"), StringUtil.CreateCommaSeparatedNumber(_towerEventDto.fes_status.fes_rank));
				}
				_pointRankingButton.onClick.AddSingleListener(delegate
				{
					SceneParam param = new SceneParam(TabType.Ranking);
					SceneTransitionManager.GotoScene(SceneType.EventRanking, param);
				});
				// Shared detail handler that opens the detail popup over the full player list. The
				// target is null from the player detail button, or the tapped balloon's player.
				// Choosing a player in that popup fetches the player's leader card and opens the
				// card detail.
				UnityAction<TowerEventPlayerData> onDetail = delegate(TowerEventPlayerData targetData)
				{
					UpperViewManager.CreateAndShow(_playerDetailPopup).DrawData(_towerEventDto.detail_player_list, targetData, delegate(TowerEventPlayerData playerData)
					{
						FriendCardDetailApi friendCardDetailApi = new FriendCardDetailApi();
						friendCardDetailApi.AddPostParameter(new
						{
							dlap_uid = playerData.dlap_uid,
							m_card_number = playerData.leader_card.card_number
						});
						friendCardDetailApi.Connect<FriendCardDetailDto>(delegate(bool success, FriendCardDetailDto dto)
						{
							if (success)
							{
								// Specify params from the player data replace the fetched ones
								// only when at least one value is positive.
								if (playerData.leader_card.specify_params != null && playerData.leader_card.specify_params.Any((int x) => 0 < x))
								{
									dto.card_detail.specify_params = playerData.leader_card.specify_params;
								}
								UpperViewManager.CreateAndShow(_cardDetailPopup).Initialize(dto.card_detail);
							}
						});
					});
				};
				_playerDetailButton.onClick.AddSingleListener(delegate
				{
					onDetail(null);
				});
				// With no self entry, a default with zero progress and zero clears is used, so the
				// label shows the no-clear text and the gauge is empty.
				TowerEventPlayerData selfData = _towerEventDto.detail_player_list.FirstOrDefault((TowerEventPlayerData x) => x.isDisplayTypeSelf) ?? new TowerEventPlayerData
				{
					progress = 0,
					clear_level = 0
				};
				_floorNumberText.text = ((0 < selfData.clear_level) ? selfData.clear_level.ToString() : SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_ranking_no_clear_level_label"));
				// The gauge value is progress scaled by 0.01, so a progress of 40 gives 0.4.
				_currentFloorGauge.SetValueImmediate((float)selfData.progress * 0.01f);
				_leftBalloonPrototype.gameObject.SetActive(false);
				_rightBalloonPrototype.gameObject.SetActive(false);
				// false sorts before true, so the self balloon is created last, becomes the last
				// sibling and is drawn over the others. The rest are ordered by clear_level,
				// lowest first.
				List<TowerEventPlayerData> playerList = _towerEventDto.detail_player_list.OrderBy((TowerEventPlayerData x) => x.isDisplayTypeSelf).ThenBy((TowerEventPlayerData x) => x.clear_level).ToList();
				foreach (Transform item in _playerBalloonGrid)
				{
					Destroy(item.gameObject);
				}
				foreach (TowerEventPlayerData playerData in playerList)
				{
					if (playerData == null)
					{
						continue;
					}
					TowerEventBalloonCell original = (playerData.isBalloonPositionRight ? _rightBalloonPrototype : _leftBalloonPrototype);
					TowerEventBalloonCell balloon = UnityEngine.Object.Instantiate(original, _playerBalloonGrid);
					balloon.gameObject.SetActive(true);
					balloon.DrawData(playerData, delegate
					{
						onDetail(playerData);
					});
					RectTransform component = balloon.GetComponent<RectTransform>();
					// Height grows linearly with progress: a progress of 50 places the balloon at
					// y 193.
					component.localPosition = new Vector2(component.localPosition.x, (float)playerData.progress * 3.86f);
				}
				_helpPopupButton.onClick.AddSingleListener(delegate
				{
					PopupBody body = new PopupBody
					{
						popup_type = PopupBody.PopupType.tutorial,
						image_list = _towerEventDto.fes_info.help_image_list
					};
					CommonPopupManager.Show(body);
				});
				_floorBonusButton.onClick.AddSingleListener(SwitchBonus);
				_floorLevelPrototype.gameObject.SetActive(false);
				// These scroll metrics are shared by every tower. For example, a cell height of
				// 100 and a viewport of 450 give capacity 4.5, cellCount 4, threshold 1.75 and
				// remainder 0.125.
				float cellHeight = _floorLevelPrototype.GetComponent<RectTransform>().sizeDelta.y;
				float scrollHeight = _levelScrollRect.GetComponent<RectTransform>().sizeDelta.y;
				float capacity = scrollHeight / cellHeight;
				int cellCount = (int)(scrollHeight / cellHeight);
				float threshold = capacity / 2f - 0.5f;
				float remainder = capacity % 1f / (float)cellCount;
				foreach (Transform item in _floorLevelGrid)
				{
					Destroy(item.gameObject);
				}
				foreach (TowerEventTowerData tower in _towerEventDto.tower_list)
				{
					if (tower == null || tower.level_list == null)
					{
						continue;
					}
					// Floors are ordered highest id first, so list indexes count from the top of
					// the grid.
					List<TowerEventLevelData> levelDatas = tower.level_list.OrderByDescending((TowerEventLevelData x) => x.m_fes_tower_level_id).ToList();
					// The current floor is the highest-id floor that is released and not cleared.
					// targetLevel is its 1-based index, or 0 when there is none, since IndexOf
					// returns -1.
					TowerEventLevelData currentLevelData = levelDatas.FirstOrDefault((TowerEventLevelData x) => !x.is_clear && x.is_release);
					int targetLevel = levelDatas.IndexOf(currentLevelData) + 1;
					// The view centres on the current floor only when it lies more than threshold
					// from both ends. Otherwise the scroll snaps to an end: 0 when targetLevel
					// exceeds threshold, 1 otherwise.
					bool isDisplayGap = currentLevelData != null && (float)levelDatas.Count - threshold > (float)targetLevel && (float)targetLevel > threshold;
					bool isDirectionBackwards = (float)targetLevel >= (float)levelDatas.Count / 2f;
					float directionSignum = ((!isDirectionBackwards) ? 1f : (-1f));
					float thresholdPosition = (((float)targetLevel > threshold) ? 0f : 1f);
					float halfLevel = (float)levelDatas.Count / 2f;
					float levelGap = Mathf.Abs(halfLevel - (float)targetLevel);
					float modifyValue = remainder / (float)levelDatas.Count * levelGap * directionSignum;
					// Example with threshold 1.75, remainder 0.125, 10 floors and targetLevel 5:
					// isDisplayGap is true, direction is -1 and levelGap is 0, so targetPosition
					// is (10 - 5 - 0.5) / 10 = 0.45.
					float targetPosition = (isDisplayGap ? (((float)levelDatas.Count - (float)targetLevel + 0.5f * directionSignum) / (float)levelDatas.Count + modifyValue) : thresholdPosition);
					float gapPosition = 0f;
					float initialPosition = (isDisplayGap ? targetPosition : thresholdPosition);
					TowerEventStatusData towerStatus = _towerEventDto.tower_status;
					if (towerStatus.is_display_clear_effect)
					{
						// Flags the first released uncleared floor, if one exists.
						if (currentLevelData != null)
						{
							currentLevelData.is_display_clear_effect = true;
						}
						TowerEventLevelData clearLevelData = levelDatas.FirstOrDefault((TowerEventLevelData d) => d.is_clear);
						bool isDisplayClearGap = clearLevelData != null && isDisplayGap;
						// For the clear effect the start sits one floor's fraction before the
						// target, so the tween moves onto the new floor: 0.45 - 0.1 = 0.35 in the
						// example. With no cleared floor or no gap it uses thresholdPosition.
						gapPosition = (isDisplayClearGap ? (targetPosition - 1f / (float)levelDatas.Count) : thresholdPosition);
						initialPosition = gapPosition;
					}
					foreach (TowerEventLevelData levelData in levelDatas)
					{
						if (levelData == null)
						{
							continue;
						}
						TowerEventLevelCell levelClone = UnityEngine.Object.Instantiate(_floorLevelPrototype, _floorLevelGrid);
						levelClone.gameObject.SetActive(true);
						// Each flagged cell replaces _onAppearScene, so only the last flagged
						// cell's unlock effect runs; the tap blocker stays on until it does.
						if (levelData.is_display_clear_effect)
						{
							_tapBlockCollider.SetActive(true);
							_onAppearScene = delegate
							{
								levelClone.PlayUnlockEffect(delegate
								{
									// After the unlock effect, the scroll tweens from
									// initialPosition to targetPosition over 1 second with
									// OutCubic easing.
									DOTween.To(() => initialPosition, delegate(float value)
									{
										_levelScrollRect.verticalNormalizedPosition = value;
									}, targetPosition, 1f).SetEase(Ease.OutCubic);
									// Taps are re-enabled as soon as the tween starts, without
									// waiting for it to finish.
									_tapBlockCollider.SetActive(false);
								});
							};
						}
						// Tapping a floor's bonus opens a popup whose text includes the floor name
						// and the bonus button's label at the time of the tap.
						levelClone.DrawData(levelData, delegate(GiveBonus bonusData)
						{
							CommonPopupManager.Show(new PopupBody
							{
								popup_type = PopupBody.PopupType.bonus,
								title = SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_item_popup_title_label"),
								sub_title = string.Empty,
								bonus_list = new List<GiveBonus> { bonusData },
								contents = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_bonus_popup_title_label"), levelData.name, _bonusButtonText.text)
							});
						});
					}
					// Sets the scroll to initialPosition 0.1 seconds later; AddTo ties the timer's
					// lifetime to this component.
					Observable.Timer(TimeSpan.FromSeconds(0.10000000149011612)).Subscribe(delegate
					{
						_levelScrollRect.verticalNormalizedPosition = initialPosition;
					}).AddTo(this);
				}
				// This first toggle turns _isShowClear true, so the cells start in that mode and
				// the button shows the drop bonus label.
				SwitchBonus();
				// Resets the active look before the end check, which greys the button, shows the
				// end marker, disables the bonus button and hides the floors once the end date is
				// before the server's current date.
				_bonusButtonImage.color = Color.white;
				_eventEndObject.SetActive(false);
				_floorBonusButton.interactable = true;
				_floorLevelGrid.gameObject.SetActive(true);
				if (_towerEventDto.fes_info.play_end_date.HasValue && _towerEventDto.fes_info.play_end_date < SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date)
				{
					_bonusButtonImage.color = Color.gray;
					_eventEndObject.SetActive(true);
					_floorBonusButton.interactable = false;
					_floorLevelGrid.gameObject.SetActive(false);
				}
				_staminaGaugeController.onRecover = delegate
				{
					// The gem count is redrawn whenever the stamina gauge's recovery callback
					// fires.
					_gemCountText.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);
				};
			}
		}

		public override IEnumerator OnAppearScene()
		{
			yield return base.OnAppearScene();
			// The unlock effect runs once any popups have closed.
			if (_towerEventDto != null && _towerEventDto.popup_list != null)
			{
				yield return StartCoroutine(CommonPopupManager.ShowPopupListAndWait(_towerEventDto.popup_list));
				// A short pause after the popups, before the stored effect runs.
				yield return new WaitForSeconds(0.5f);
			}
			// Null when no floor was flagged for the clear effect.
			_onAppearScene?.Invoke();
		}

		private void SwitchBonus()
		{
			// When true the button shows the drop bonus label, and when false the clear bonus
			// label. Every TowerEventLevelCell in the grid then receives the new flag, and other
			// children are skipped.
			_isShowClear = !_isShowClear;
			if (_isShowClear)
			{
				_bonusButtonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_drop_bonus_button_label");
			}
			else
			{
				_bonusButtonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_clear_bonus_button_label");
			}
			foreach (Transform item in _floorLevelGrid)
			{
				TowerEventLevelCell component = item.GetComponent<TowerEventLevelCell>();
				if (!(component == null))
				{
					component.SwitchBonus(_isShowClear);
				}
			}
		}

		private void UpdateItemCount()
		{
			// Uses the list built in OnEnterScene.
			foreach (TowerEventItemCell item in _eventItemList)
			{
				item.SetCountText();
			}
		}
	}
}
