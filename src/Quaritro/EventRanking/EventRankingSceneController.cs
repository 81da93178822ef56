/*
 * Fetches the event's bonus and ranking data on scene entry, fills in the player's current rank
 * and point labels, and builds the tab bar. The fetched dto is kept in _fesBonusDto, and FesStatus
 * and RefreshListPanel read it later, so they rely on a successful fetch having happened first.
 * Switching tabs fades the list panel out, rebuilds its content and the navigator text for the new
 * tab, then fades it back in. The ranking list's empty-page event is wired here so that the cached
 * ranking and pager in the dto get reset.
 */
using System;
using System.Collections;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Fes;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.EventRanking
{
	// イベント報酬ランキング
	public class EventRankingSceneController : SceneControllerBase
	{
		const float FadeTime = 0.3f;

		#region SerializeField
		[SerializeField]
		EventRankingTabController _tabController = null;
		
		[SerializeField]
		CanvasGroup _listPanel = null;

		/// <summary>pointbonusリスト</summary>
		[SerializeField]
		EventPointBonusListController _pointBonusListController = null;
		/// <summary>rankingbonusリスト</summary>
		[SerializeField]
		EventRankingBonusListController _rankingBonusListController = null;
		/// <summary>ランキングリスト</summary>
		[SerializeField]
		EventRankingUserListController _rankingUserListController = null;
		/// <summary>タワイベントランキング</summary>
		[SerializeField]
		TowerEventRankingController _towerRankingController = null;
		
        [SerializeField]
        Text _lbCurrentRanking = null;
        [SerializeField]
        Text _lbCurrentPoint = null;
		
		[SerializeField]
		GameObject _rankingNumberObject = null;
		
		[SerializeField]
		GameObject _pointCountObject = null;
		#endregion
		
		/// <summary> シーン初期化データ </summary>
		FesBonusDto _fesBonusDto;
	
		/// <summary>
		/// Set on entry only when no instance is registered yet, so the first controller to enter
		/// keeps the slot. EventRankingTab reaches OnToggleTab through it.
		/// </summary>
		public static EventRankingSceneController Instance { get; private set; }

		/// <summary>
		/// プレイヤーFES:イベントランキングキャンペーン状況
		/// </summary>
		public FesRankUser FesStatus
		{
			get
			{
				return _fesBonusDto.fes_status;
			}
		}
		
		#region 継承メソッド
		public override IEnumerator OnEnterScene()
		{
			if (Instance == null)
				Instance = this;
		
			yield return base.OnEnterScene();
			
			NavigationController.Instance.SetTitle( String.Empty );

			// APIからデータを取得し、画面を初期化する
			var succeeded = false;

			// The callback stores the result flag and the dto in locals and the field, and they
			// are read only after this yield has waited for the request to finish.
			yield return FesBonusApiConnectHelper.ConnectAndWait(
				(b, dto) =>
				{
					succeeded = b;
					_fesBonusDto = dto;
				});
			
			// API通信失敗なら終了
			if (!succeeded)
				yield break;

			var etc = SingletonBehaviour<ExternalTextController>.Instance;

			// 現在ランキング
			if (_fesBonusDto.fes_status.fes_point <= 0)
			{
				_lbCurrentRanking.text = etc.GetText("event_ranking_unranked_text");
			}
			else if (_fesBonusDto.fes_status.fes_rank <= 0)
			{
				_lbCurrentRanking.text = etc.GetText("event_top_ranking_in_aggregate");
			}
			else
			{
				_lbCurrentRanking.text = string.Format(etc.GetText("event_ranking_player_ranking"), StringUtil.CreateCommaSeparatedNumber(_fesBonusDto.fes_status.fes_rank));				
			}
			
			// ポイント
			_lbCurrentPoint.text = string.Format(etc.GetText("event_ranking_player_point"), StringUtil.CreateCommaSeparatedNumber(_fesBonusDto.fes_status.fes_point));				
			
			// タブ
			var initialTab = TabType.PointBonus;
			// The opening tab is taken from the transition parameter only when it is a SceneParam;
			// any other parameter, or none, opens on PointBonus.
			if (SceneTransitionManager.currentSceneParam != null
				&& SceneTransitionManager.currentSceneParam is SceneParam)
			{
				initialTab = ((SceneParam) SceneTransitionManager.currentSceneParam).TabType;
			}
			// Each tab attaches its listener before setting its initial state, so switching a
			// tab's toggle on here can already call OnToggleTab.
			_tabController.Initialize( initialTab );

			// ランキング
			_rankingUserListController.onPagerEmptyEvent.RemoveAllListeners();
			// Listeners are removed first so that entering the scene again does not stack
			// handlers. When a fetched page is empty, the cached list is cleared and the pager is
			// reset to page 1 with no neighbours, so reopening the Ranking tab shows the empty
			// state.
			_rankingUserListController.onPagerEmptyEvent.AddListener( () =>
			{
				_fesBonusDto.fes_ranking.fes_rank_list.Clear();
				_fesBonusDto.fes_ranking.pager.current = 1;
				_fesBonusDto.fes_ranking.pager.has_next = false;
				_fesBonusDto.fes_ranking.pager.has_prev = false;
			} );
			
			// 非表示
			_listPanel.alpha = 0;
		}

		public override IEnumerator OnAppearScene()
		{
			yield return base.OnAppearScene();
		}
		#endregion
		
		#region Public Method
		/// <summary>
		/// タブ切り替え
		/// </summary>
		public void OnToggleTab( TabType tabType )
		{
			
			// The content is swapped inside the fade-out callback, while the panel is invisible.
			// The fade-in then waits 0.15 s, so a switch takes about 0.75 s in total.
			_listPanel.DOFade(0, FadeTime).OnComplete( () =>
			{
				RefreshListPanel( tabType );
				RefreshNavigator( tabType );

				_listPanel.DOFade(1, FadeTime).SetDelay( 0.15f ).Play();
			}).Play();
		}
		#endregion

		#region Private Method
		/// <summary>
		/// The tower tab hides both the rank and point counters, and a revival fes also hides the
		/// rank counter. All four lists are deactivated before the chosen one is activated, so only
		/// one is ever shown.
		/// </summary>
		void RefreshListPanel( TabType tabType )
		{
			var isTabTower = tabType == TabType.TowerEventRanking;
			
			_rankingNumberObject.SetActive( !isTabTower && ! SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival);
			_pointCountObject.SetActive( !isTabTower);
			
			_pointBonusListController.gameObject.SetActive( false );
			_rankingBonusListController.gameObject.SetActive( false );
			_rankingUserListController.gameObject.SetActive( false );
			_towerRankingController.gameObject.SetActive( false );
			switch ( tabType )
			{
				case TabType.PointBonus:
					_pointBonusListController.gameObject.SetActive( true );
					_pointBonusListController.SetItemList( _fesBonusDto.fes_bonus_lists.point_bonus_list );
					// This is the index of the first bonus not yet received. For flags [true,
					// true, false] it is 2, and if every bonus has been received it is -1.
					var targetNumber = _fesBonusDto.fes_bonus_lists.point_bonus_list.FindIndex(
						bonus => !bonus.get_flag );
					StartCoroutine( _pointBonusListController.ScrollTo( targetNumber ));
					break;
				case TabType.RankingBonus:
					_rankingBonusListController.gameObject.SetActive( true );
					_rankingBonusListController.SetItemList( _fesBonusDto.fes_bonus_lists.ranking_bonus_list );
					break;
				case TabType.Ranking:
					_rankingUserListController.gameObject.SetActive( true );
					_rankingUserListController.SetItemList( _fesBonusDto.fes_ranking.fes_rank_list );
					// The cached pager is passed here, which also resets the list's shared page
					// counter to 1.
					_rankingUserListController.ResetPager( _fesBonusDto.fes_ranking.pager );
					break;
				case TabType.TowerEventRanking:
					_towerRankingController.gameObject.SetActive(true);
					// A level of 0 lets the tower controller pick the player's own clear level.
					StartCoroutine( _towerRankingController.DrawData(SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id, 0));
					break;
				default:
					// Any TabType value without a case stops the switch here.
					throw new ArgumentOutOfRangeException( "tabType", tabType, null );
			}
		}

		void RefreshNavigator( TabType tabType )
		{
			var etc = SingletonBehaviour<ExternalTextController>.Instance;
			var navigationController = NavigationController.Instance;
			
			// Keys are built from the enum name; for example, Ranking gives
			// scene_title_EventRanking_Ranking. A revival fes adds _revival to the description key
			// only.
			var descriptionKey = string.Format( "scene_descriotion_EventRanking_{0}", tabType );
			if (SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival)
			{
				descriptionKey = descriptionKey + "_revival";
			}
			var title = etc.GetText( string.Format( "scene_title_EventRanking_{0}", tabType ) );
			var description = etc.GetText( descriptionKey );
		
			navigationController.SetTitle( title );
			navigationController.SetDescription( description );
		}
		#endregion
	}
}
