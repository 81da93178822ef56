/*
 * Draws one row of the ranking list, showing a player's points, rank, name, level, titles and
 * leader-card thumbnail. Long-pressing the thumbnail fetches that player's card details and opens
 * a detail view. Because cells are reused by the list, the thumbnail is created once and then
 * redrawn on later calls.
 */
using System.Collections;
using Quaritro.Card;
using Quaritro.FriendList;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.EventRanking
{
	// イベント報酬ランキング:ユーザーセル
	public class EventRankingUserCell : ItemListerCell<FesRankUser>
	{
		#region SerializeField
		// ポイント
		[SerializeField]
		Text _lbPoint = null;
		// ランク
		[SerializeField]
		Text _lbRanking = null;
		// プレイヤー名
		[SerializeField]
		Text _lbName = null;
		// レベル
		[SerializeField]
		Text _lbRank = null;
		// サムネイル
		[SerializeField]
		GameObject _cardThumbnail = null;
		// 称号
		[SerializeField]
		RawImage _rimgTitle1 = null;
		[SerializeField]
		RawImage _rimgTitle2 = null;
		// カード詳細
		[SerializeField]
		CardDetailController _cardDetailController;
		#endregion

		protected override IEnumerator DrawData( FesRankUser data )
		{
			var etc = SingletonBehaviour<ExternalTextController>.Instance;
			
			// ポイント
			_lbPoint.text = string.Format( etc.GetText( "event_ranking_point_bonus_point" ), StringUtil.CreateCommaSeparatedNumber( data.fes_point ) );
			// ランキング順位
			_lbRanking.text = string.Format( etc.GetText( "event_ranking_ranking_user_ranking" ), StringUtil.CreateCommaSeparatedNumber( data.fes_rank ) );
			// プレイヤー名
			_lbName.text = data.nickname;
			// ランク
			_lbRank.text = string.Format( etc.GetText( "event_ranking_ranking_user_rank" ), data.rank );

			// 称号
			if ( _rimgTitle1 )
			{
				// Reads entries 0 and 1 of set_glory_list, so when both images are assigned the
				// list needs at least two entries.
				TextureLoader.Title.LoadOrDownload( data.set_glory_list[0], _rimgTitle1 );	
			}

			if ( _rimgTitle2 )
			{
				TextureLoader.Title.LoadOrDownload( data.set_glory_list[1], _rimgTitle2 );	
			}

			// A reused cell already has a thumbnail child. A new cell clones the prefab once and
			// shifts it by (-118, -2) from the prefab's position.
			var thumbnailCtrl = GetComponentInChildren<SmallThumbnailItemController>();
			if ( thumbnailCtrl == null )
			{
				var cloned = Instantiate( _cardThumbnail, transform );
				thumbnailCtrl = cloned.GetComponent<SmallThumbnailItemController>();
				cloned.transform.localPosition += new Vector3( -118, - 2 );
			}

			// The leader card is drawn at 0.8 scale, with NoImage as the fallback type.
			thumbnailCtrl.DrawData( new ThumbnailDrawData( data.leader_card, 0.8f, DefaultThumbnailType.NoImage, new bool[] { true, true, true } ), CardStatusType.level );
			thumbnailCtrl.GetComponent<CommonButtonAction>().soundEnabled = false;

			// 長押しでカード詳細表示
			thumbnailCtrl.onLongTap.AddSingleListener( () =>
			{
				// Posts the player's dlap_uid together with the leader card number. If the request
				// fails, nothing is opened.
				var api = new FriendCardDetailApi();
				api.AddPostParameter( new ParamTuple<int, int>( data.dlap_uid, data.leader_card.card_number ) );

				api.Connect<FriendCardDetailDto>( ( suc, dto ) =>
				{
					if ( !suc )
						return;

					var controller = UpperViewManager.CreateAndShow( _cardDetailController );
					controller.Initialize( dto.card_detail, false, null, true, null, false );

				} );
			} );
			
			// No asynchronous work is done, so the coroutine finishes as soon as it starts.
			yield break;
		}
	}
}
