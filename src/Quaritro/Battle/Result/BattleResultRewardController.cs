/*
 * Shows the battle result rewards and moves through a forward-only display state machine.
 * Initialize must run before OnEnable, because OnEnable reads the stored result. Initialize
 * records the result, sets up the retry and resume buttons, and decides which popups will be
 * queued. OnEnable lays out the point labels for fes or normal battles and enters BonusList, which
 * counts the points up and plays the reward list animation. Taps then move the state on to
 * WaitForTap and ShowPopup, and ShowPopup runs the queued popups in a fixed order before the
 * bottom buttons appear.
 */
using System;
using System.Collections;
using System.Linq;
using Quaritro.Fes;
using Quaritro.Quest;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle.Result
{
	/// <summary>
	/// バトルリザルト獲得報酬表示用コントローラー
	/// </summary>
	public class BattleResultRewardController : MonoBehaviour
	{
		[Header("Prefab")]
		[SerializeField]
		private FriendListConfirmPopup pfFriendListConfirmPopup;
		[SerializeField]
		private FesEncountBattleController _encountController;
		[SerializeField]
		private EventPointBonusReceivePopup _bonusReceivePopup;
		[SerializeField]
		private Quaritro.TowerEvent.TowerEventResultBonusPopupController _towerBonusPopup;
		[Header("外部参照")]
		[SerializeField]
		private Animator sceneAnimator;
		[Header("UI")]
		[SerializeField]
		private ResultBonusListController _bonusController;
		[SerializeField]
		private CountAnimationText vlBattlePoint;
		[SerializeField]
		private CountAnimationText vlBonusPoint;
		[SerializeField]
		private CountAnimationText vlBonusBattlePoint;   //獲得ボーナスバトルポイント
		[SerializeField]
		private CountAnimationText vlSpecificCardPoint;  //CF特化カードボーナスポイント
		[SerializeField]
		private Transform basePointGroup;  //バトルポイント表示グループ
		[SerializeField]
		private Transform bonusBattlePointGroup;		//BPグループ
		[SerializeField]
		private Transform sumPointGroup;		//ポイント合計グループ

		[SerializeField]
		private Transform pointGroup;      //合計ポイントのグループ
		[SerializeField]
		private GameObject bonusPointGroup;  //ボーナスポイントが獲得できないときは非表示になる。
		[SerializeField]
		private GameObject vlBonusBattlePointRoot;  //ボーナスバトルはアイテムドロップ無効時は数値加算が入らないと非表示にする
		[SerializeField]
		private GameObject vlSpecificCardPointRoot;        //CF特化カードのドロップはボーナスバトルではないので出現条件が異なる
		[SerializeField]
		private CountAnimationText currentPointLabel;
		[SerializeField]
		private GameObject _tapScreen;
		[SerializeField]
		private GameObject goPointIcon;  //ポイントアイコンはイベント時と非イベント時で差し替える
		[SerializeField]
		private Text lbBattlePoint;    //ポイントの文字（獲得バトルポイント）
		[SerializeField]
		private GameObject tapBlockCollider;
		[SerializeField] 
		private Text lbPointTitleLabel;     //ポイント畑表示（合計ポイント or 獲得イベントポイント）
		[SerializeField]
		private Button _battleRetryButton;  //バトルをリトライするボタン
		[SerializeField] 
		private Button _questResumeButton; // クエスト再開ボタン
		[SerializeField]
		private GameObject _BottomButtonWrap;
		

		/// <summary>
		/// These offsets are applied to the point rows and their root only when the result is a fes
		/// result.
		/// </summary>
		private readonly Vector3 _posPointLabelFes = new Vector3(x: 160.0f, y: 0f);
		private readonly Vector3 _posPointRootFes = new Vector3(x: 0, y: 77.0f);

		private BattleFinishDto _dto;
		private DisplayState _state;
		private bool _isGetFesLotBox;
		private bool _isExecutingItemAnimation;
		private bool _isGetTowerEventBonus;
		private bool _isSettingBonusBattle;

		/// <summary>
		/// The setter only moves forward. A value less than or equal to the current one is ignored,
		/// so OnEnteredState runs at most once for each state. For example, if a tap has already
		/// reached WaitForTap, the later assignment from StartAnimation has no effect.
		/// </summary>
		private DisplayState State
		{
			get { return _state; }
			set
			{
				Debug.LogWarning(_state);
				if (value <= _state)
					return;

				_state = value;
				OnEnteredState(_state);
			}
		}

		/// <summary>
		/// The declaration order is part of the logic, because the State setter compares values and
		/// OnTap uses State++ to step to the next member.
		/// </summary>
		private enum DisplayState
		{
			StandBy, // 待機状態（前のDisplayStateに処理を任せている場合はここにいる）
			BonusList, // アイテムリストのスクロールアニメーション
			WaitForTap, // ポポップアップアイテムを表示しタップ待ち
			ShowPopup, // ポップアップ表示（フレンド申請等）
		}

		private bool _isDisplayPopup;
		private bool _isDisplayFriendRequestPopup;
		private bool _isDisplayFesPointBonusPopup;
		private bool _isDisplayEncountBattlePopup;
		private bool _isDisplayTowerBonusPopup;

		public void Initialize(BattleFinishDto dto, BattleResultController sceneController)
		{
			_dto = dto;
			// A lot box is counted only for a fes bonus whose drop list has at least one lot_box
			// item. This flag blocks taps while the item animation is running.
			_isGetFesLotBox = _dto.battle_bonus_info != null && _dto.battle_bonus_info.IsFes &&
			                  _dto.battle_bonus_info.drop_list.Any(x => x.give_type == GiveType.lot_box);

			_isGetTowerEventBonus = _dto.get_fes_tower_level_bonus_list != null && 0 < _dto.get_fes_tower_level_bonus_list.Count;

			// 一旦ボタン類を非表示にする
			_BottomButtonWrap.SetActive(false);

			// 再挑戦ボタンの表示/非表示
			var area = sceneController.SceneParam.selectStage.area; // クエスト進行上アンロック済みになっているエリア
			// Retry is offered for non-fes areas, and for tower fes areas only when no tower level
			// bonus was earned. For example, a tower fes result with two bonuses gives false for
			// both isTowerEvent and isRetryButtonActive.
			bool isTowerEvent = area.IsFes && area.MArea.MFes.isFesTypeTower && !_isGetTowerEventBonus;
			bool isRetryButtonActive = isTowerEvent || !area.IsFes;
			_battleRetryButton.gameObject.SetActive(isRetryButtonActive);
			if (isRetryButtonActive)
			{
				_battleRetryButton.onClick.AddSingleListener(() => onClickRetryButton(sceneController.SceneParam, isTowerEvent));
			}

			// An area counts as having bonus battles when either its appear rate or its
			// max_none_bonus_battle_count is above zero. OnEnable uses this to keep the bonus
			// battle row visible.
			_isSettingBonusBattle = (area.MArea.bonus_battle_appear_rate > 0 || area.MArea.max_none_bonus_battle_count > 0);

			// クエスト再開導線の表示/非表示
			bool isResumeButtonActive = (dto.replay_quest_info != null);
			_questResumeButton.gameObject.SetActive(isResumeButtonActive);
			if (isResumeButtonActive)
			{
				_questResumeButton.onClick.AddListener(()
					=> StartCoroutine(QuestStartUtil.StartQuest()));
			}

			// 協力者によるエンドカードのAPI値取得 協力者に申請したか、していないかの場合分け
			// 協力者から申請されていたら、コールバックで申請リストを返してくれる
			if (_dto.cooperator != null)
			{
				// 前画面がバトル協力者選択画面（＝自分が挑戦した場合）だったら表示しない。
				var lastScene = SceneTransitionManager.prevScene;
				// No friend request popup is queued when the player came from the battle friend
				// selection screen.
				if (lastScene != SceneType.BattleFriendSelect)
				{
					_isDisplayPopup = true;
					_isDisplayFriendRequestPopup = true;
				}
			}

			if(_dto.get_fes_point_bonus_list != null && _dto.get_fes_point_bonus_list.Count > 0)
			{
				// Any queued popup sets _isDisplayPopup, which keeps the bottom buttons hidden at
				// WaitForTap until the popups have finished.
				_isDisplayPopup = true;
				_isDisplayFesPointBonusPopup = true;
			}

			// フェスエンカウントが存在した場合はエンカウントポップアップを表示
			if(_dto.encount_battle_info != null)
			{
				_isDisplayPopup = true;
				_isDisplayEncountBattlePopup = true;
			}

			// タワーイベントボーナスあれば、ポップアップを表示
			if (_isGetTowerEventBonus)
			{
				_isDisplayPopup = true;
				_isDisplayTowerBonusPopup = true;
			}
		}

		/// <summary>
		/// A tower retry goes to the tower deck selection with a new stage that carries only the
		/// area ID and the stage-clear flag. Any other retry goes to friend selection and reuses
		/// the original area object.
		/// </summary>
		private void onClickRetryButton(BattleResultSceneParam param, bool isTowerEvent)
		{
			if (isTowerEvent)
			{
				SceneTransitionManager.GotoScene(SceneType.TowerEventBattleDeckSelect, new BattleDeckSelectSceneParam
				{
					selectStage = new BattlePlace
					{
						IsFesBattle = true,
						m_battle_id = param.selectStage.m_battle_id,
						area = new UAreaStage
						{
							m_area_id = param.selectStage.area.m_area_id
						},
					},
					postParam = new BattleInfoPostParameter()
					{
						m_battle_id = param.selectStage.m_battle_id
					},
					use_deck_count = param.useDeckCount,
					is_stage_clear = param.isStageClear
				}, transition: TransitionType.BgChange);
			}
			else
			{
				SceneTransitionManager.GotoScene(SceneType.BattleFriendSelect, new BattleDeckSelectSceneParam
				{
					selectStage = new BattlePlace
					{
						IsFesBattle = false,
						m_battle_id = param.selectStage.m_battle_id,
						area = param.selectStage.area,
					},
					postParam = new BattleInfoPostParameter()
					{
						m_battle_id = param.selectStage.m_battle_id
					},
					use_deck_count = param.useDeckCount
				}, transition: TransitionType.BgChange);
			}
		}



		public void OnEnable()
		{
			// battle_bonus_info must be non-null here, because the layout and the counters below
			// read it directly.
			bool isFesPoint = _dto.battle_bonus_info.IsFes;
			if (isFesPoint)
			{
				basePointGroup.localPosition = _posPointLabelFes;
				bonusBattlePointGroup.localPosition = _posPointLabelFes;
				sumPointGroup.localPosition = _posPointLabelFes;
				pointGroup.localPosition = _posPointRootFes;
			}
			goPointIcon.SetActive(!isFesPoint);
			if (isFesPoint) //フェスイベントでのみ表示
			{
				lbBattlePoint.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_result_earned_event_point");
				lbPointTitleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_result_item_panel_point_label_fes");
			}
			else
			{
				lbBattlePoint.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_result_item_panel_get_point_label");
				lbPointTitleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_result_item_panel_point_label_main");
			}

			// Every counter is set to zero at once, so the values set in StartAnimation count up
			// from zero.
			vlBattlePoint.SetValueImmediate(0);
			vlBonusPoint.SetValueImmediate(0);

			//獲得ボーナスポイント欄（常に0）ボーナスポイントは開催中のイベントタブにのみ出現
			bool isTowerEvent = SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes != null &&
			                    SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isFesTypeTower;
			bool isVisibleBonus = isFesPoint && isTowerEvent;
			bool isVisibleSpecificCard = isFesPoint && !isTowerEvent; //通常のフェスイベントにのみ表示
			// The bonus point row appears only for fes events that are not tower events.
			bonusPointGroup.SetActive(isVisibleSpecificCard);
			vlBonusBattlePoint.SetValueImmediate(0);
			vlBonusBattlePointRoot.SetActive(_isSettingBonusBattle || _dto.battle_bonus_info.PointInfo.bonus_battle_point > 0);
			vlSpecificCardPoint.SetValueImmediate(0);
			// && binds tighter than ||. A non-tower fes always shows this row, while a tower fes
			// shows it only when specific_card_point is above zero, so a tower fes with zero
			// points hides it.
			vlSpecificCardPointRoot.SetActive(isVisibleSpecificCard || isVisibleBonus && _dto.battle_bonus_info.PointInfo.specific_card_point > 0);

			currentPointLabel.SetValueImmediate(0);

			_bonusController.Initialize(_dto.battle_bonus_info.drop_list, 1f);

			// 画面の状態がonStart時に復帰する場合があるため、最初に設定しておく
			State = DisplayState.BonusList;
		}

		/// <summary>
		/// BonusList starts the count-up. WaitForTap jumps the reward list to its end and shows the
		/// buttons at once only when no popup is queued. ShowPopup runs the popup chain and shows
		/// the buttons when it ends.
		/// </summary>
		private void OnEnteredState(DisplayState newState)
		{
			switch (newState)
			{
				case DisplayState.BonusList:
					_isExecutingItemAnimation = true;
					StartCoroutine(StartAnimation());
					break;
				case DisplayState.WaitForTap:
					_bonusController.SkipAnimation(() =>
					{
						_isExecutingItemAnimation = false;
					});
					if (!_isDisplayPopup)
					{
						_BottomButtonWrap.SetActive(true);
					}
					break;
				case DisplayState.ShowPopup:
					StartCoroutine(CoShowPopup(() =>
					{
						_BottomButtonWrap.SetActive(true);
					}));
					break;
			}
		}

		private void OnTap()
		{
			// While a lot box reward is still animating, taps are dropped and the state does not
			// move.
			if (_isGetFesLotBox && _isExecutingItemAnimation)
				return;

			switch (State)
			{
				case DisplayState.WaitForTap:
					if (!_isDisplayPopup)
					{
						sceneAnimator.SetTrigger("GoNext");
					}
					break;
				case DisplayState.ShowPopup:
					sceneAnimator.SetTrigger("GoNext");
					break;
			}

			// A tap during BonusList jumps straight to WaitForTap, skipping the rest of the
			// animation. Beyond ShowPopup, the increment gives an unnamed value that the setter
			// stores but OnEnteredState does not handle.
			State++;
		}

		/// <summary>
		/// Waits half a second, sets the counters to their target values, waits another half
		/// second, and then waits for the reward list animation before moving on to WaitForTap.
		/// </summary>
		private IEnumerator StartAnimation()
		{
			yield return new WaitForSeconds(0.5f);

			vlBattlePoint.SetValue(_dto.battle_bonus_info.PointInfo.battle_point);
			vlBonusPoint.SetValue(_dto.battle_bonus_info.PointInfo.item_bonus_point);
			vlBonusBattlePoint.SetValue(_dto.battle_bonus_info.PointInfo.bonus_battle_point);
			vlSpecificCardPoint.SetValue(_dto.battle_bonus_info.PointInfo.specific_card_point);
			currentPointLabel.SetValue(_dto.battle_bonus_info.PointInfo.Sum);

			yield return new WaitForSeconds(0.5f);

			yield return _bonusController.StartAnimation(()
				=>
			{
				_isExecutingItemAnimation = false;
			});

			State = DisplayState.WaitForTap;
		}

		/// <summary>
		/// Runs the queued popups in a fixed order: friend request, fes point bonus, encounter
		/// battle, then tower bonus. Each one starts only after the previous one's close callback,
		/// and onBreakCallback runs once at the end, or at once when nothing is queued.
		/// </summary>
		private IEnumerator CoShowPopup(Action onBreakCallback)
		{
			if (!_isDisplayPopup)
			{
				onBreakCallback();
				yield break;
			}

			// フレンド申請ポップアップ
			if (_isDisplayFriendRequestPopup)
			{
				var isPopupClosed = false;

				var popup = UpperViewManager.CreateAndShow(this.pfFriendListConfirmPopup,
												UpperViewMode.Popup,
												UpperViewLayer.Popup,
												null);

				popup.Init(_dto.cooperator, FriendListConfirmPopup.ActionType.Apply,
					() =>
					{
						isPopupClosed = true;
					});

				yield return new WaitUntil(() => isPopupClosed);
			}

			//フェスイベントポイント報酬ポップアップ
			if (_isDisplayFesPointBonusPopup)
			{
				var popupClosed = false;

				// The list is known to be non-empty here, because the popup is queued only when it
				// has items. Its last entry is marked as last before the popup receives it.
				_dto.get_fes_point_bonus_list.LastOrDefault().isLast = true;
				UpperViewManager.CreateAndShow(this._bonusReceivePopup,
					UpperViewMode.Popup,
					UpperViewLayer.Popup,
					null).SetData(this._dto.get_fes_point_bonus_list, () =>
					{
						popupClosed = true;
					});

				yield return new WaitUntil(() => popupClosed);
			}

			//フェスイベントエンカウント戦報酬ポップアップ
			if(_isDisplayEncountBattlePopup)
			{
				// Taps are blocked from before the half-second delay until the encounter
				// controller's callback runs.
				this.tapBlockCollider.SetActive(true);

				var popupClosed = false;
				yield return new WaitForSeconds(0.5f);
				yield return _encountController.Init(_dto.encount_battle_info, false, () =>
				{
					popupClosed = true;
					this.tapBlockCollider.SetActive(false);
				});

				yield return new WaitUntil(() => popupClosed);
			}

			//タワーイベントマイルストーン報酬
			if (_isDisplayTowerBonusPopup)
			{
				var popupClosed = false;
				UpperViewManager
						.CreateAndShow(this._towerBonusPopup,
							UpperViewMode.Popup,
							UpperViewLayer.Popup,
							null)
						.DrawData(this._dto.get_fes_tower_level_bonus_list, () =>
						{
							popupClosed = true;
						});

				yield return new WaitUntil(() => popupClosed);
			}

			onBreakCallback();
		}
	}
}
