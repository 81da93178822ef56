/*
 * Shows one page of the user ranking and handles previous and next paging. A page change clears
 * the list, requests the new page, then redraws the list and pager. When the new page comes back
 * empty, it raises onPagerEmptyEvent so the scene controller can clear its cached ranking.
 */
using System.Collections.Generic;
using Quaritro.Fes;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.EventRanking
{
	// イベント報酬ランキング:ユーザーリスト
	public class EventRankingUserListController : RecycleScrollItemLister<EventRankingUserCell, FesRankUser>
	{
		#region SerializeField
		[SerializeField]
		GameObject _pnListIsEmpty = null;
		
		[ Header("Pager")]
		[SerializeField]
		Text _lbPagerLabel = null;
		[SerializeField]
		Button _pbPrevious = null;
		[SerializeField]
		Button _pbNext = null;
		#endregion
		#region private Field
		/// <summary>
		/// Because this field is static, the page number is shared by every instance and persists
		/// beyond any one list.
		/// </summary>
		static int _currentPage = 1;
		#endregion
		#region public Field
		public UnityEvent _onPagerEmptyEvent = new UnityEvent();
		#endregion
		#region Public Property
		public UnityEvent onPagerEmptyEvent { get { return _onPagerEmptyEvent; } }
		#endregion

		protected override void OnCreateCell( EventRankingUserCell cell )
		{
		}

		public override void SetItemList( List<FesRankUser> dataList )
		{
			// The empty panel is shown for both a null list and an empty one.
			base.SetItemList( dataList );
			
			// リストが空なら
			_pnListIsEmpty.SetActive( dataList == null || dataList.Count == 0 );
		}

		/// <summary>
		/// ページャー初期化
		/// </summary>
		/// <param name="pager"></param>
		public void ResetPager( FesRanking.Pager pager )
		{
			// The counter is set back to 1 whatever the pager says, while the label shows
			// pager.current.
			_currentPage = 1;
			_lbPagerLabel.text = string.Format( SingletonBehaviour<ExternalTextController>.Instance.GetText( "event_ranking_ranking_pager_ranking" ), StringUtil.CreateCommaSeparatedNumber( pager.current ));
			
			_pbPrevious.gameObject.SetActive( pager.has_prev );
			_pbNext.gameObject.SetActive( pager.has_next );

			// Listeners are replaced only for buttons that are shown; hidden buttons keep their
			// old handlers but cannot be clicked.
			if(pager.has_prev)
			{
				_pbPrevious.onClick.RemoveAllListeners();
				_pbPrevious.onClick.AddListener(() => 
				{
					OnClickPagerBtn( false );
				});
			}

			if(pager.has_next)
			{
				_pbNext.onClick.RemoveAllListeners();
				_pbNext.onClick.AddListener(() => 
				{
					OnClickPagerBtn( true );
				});
			}
		}

		void OnClickPagerBtn(bool isNext)
		{
			// The target page comes from the shared counter, so from page 3 next asks for 4 and
			// previous asks for 2.
			int page = isNext ? _currentPage + 1 : _currentPage - 1;
			
			// リストクリア(通信の間、リストクリアしておく)
			base.SetItemList(null);

			// イベント情報API
			var api = new FesRankingApi(page);
			// If the request fails, the list stays cleared. On success, the page number is stored
			// after ResetPager, because ResetPager sets the counter back to 1.
			api.Connect<FesRankingDto>(( suc, dto ) => 
			{
				if( !suc )
					return;

				// 取得成功
				// リスト表示
				SetItemList( dto.fes_ranking.fes_rank_list );

				// ページャー初期化
				ResetPager(dto.fes_ranking.pager);

				// 現在ページ更新
				_currentPage = page;

				// データなしハンドリング
				if (dto.fes_ranking.fes_rank_list == null || dto.fes_ranking.fes_rank_list.Count == 0)
				{
					_onPagerEmptyEvent.Invoke();
				}
			});
		}
	}
}
