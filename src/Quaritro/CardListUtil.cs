/*
 * Builds the card lists for the sorting screens and picks a recommended quest deck. FilterAndSort
 * filters and orders cards. It saves the chosen order per sort scene group, plus an optional
 * color, to PlayerPrefs, and keeps the chosen filter in a static dictionary.
 * SelectDefaultSortConditions reads both back with keys built the same way, so the two key formats
 * must stay in step. CoSetRecommendedQuestDeck takes up to five cards from CardManager.UCardList
 * through GetCardNotMaxLevelAndNotIncludedInSecondListFromFirstList and posts them to the server.
 * UpdateCardListFromApi swaps entries for the matching objects in that same manager list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Quaritro;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.QuestDeckEdit;
using RALDATOR.UpperView;

namespace Quaritro
{
	public static class CardListUtil
	{
		/// <summary>
		/// Last filter for each key of the form CardList_Where_{group} or
		/// CardList_Where_{group}_{color}; it lives only in this static field, not in PlayerPrefs.
		/// </summary>
		static Dictionary<string,int> dicLastWhere = new Dictionary<string, int>();

		/// <summary>
		/// All of the work runs before the only yield, so it completes in the coroutine's first
		/// step. Entries are matched by card_number, cards missing from cardListToUpdate are
		/// skipped, and the list never grows or shrinks.
		/// </summary>
		public static IEnumerator UpdateCardListFromApi(List<CardSummaryDto> cardListToUpdate)
		{
			var cardListDto = new CardListDto();
			cardListDto.card_list = CardManager.UCardList;

			foreach(var newCardInfo in cardListDto.card_list)
			{
				// 読み込んだリストから渡されたリストから対象カードを検索
				int indexInCardListToUpdate = cardListToUpdate.FindIndex(c => c.card_number == newCardInfo.card_number);
				if(indexInCardListToUpdate == -1)
				{
					continue;
				}
	
				// ソート等に必要な情報は引き継ぐ
				newCardInfo.DisplayDeckCategory = cardListToUpdate[indexInCardListToUpdate].DisplayDeckCategory;
				newCardInfo.DisplayDeckNumber = cardListToUpdate[indexInCardListToUpdate].DisplayDeckNumber;
				newCardInfo.IsSelectable = cardListToUpdate[indexInCardListToUpdate].IsSelectable;
				newCardInfo.OwnerUid = cardListToUpdate[indexInCardListToUpdate].OwnerUid;
	
				// カードリストを更新する
				cardListToUpdate[indexInCardListToUpdate] = newCardInfo;
			}
	
			yield break;
		}

		/// <summary>
		/// Always returns a new list and leaves the input in its order. Sorting is ascending by the
		/// chosen key, with ties broken by rarity, then m_card_id, then limit_break.
		/// </summary>
		public static List<CardSummaryDto> FilterAndSort( List<CardSummaryDto> cardsToFilterAndSort, CardList.WhereType where, CardList.OrderByType orderBy, bool isDescending, bool isSelectableFirst=false, CardType? color = null )
		{
			List<CardSummaryDto> cards = new List<CardSummaryDto>();
			if( cardsToFilterAndSort == null || cardsToFilterAndSort.Count == 0 )
			{
				//カードが一枚も無い場合はそのまま返却
				return cards;
			}
			// 現在のシーンを取得してソート設定を保存する
			SortSceneGroup sceneGroup = SceneTransitionManager.currentScene.ToSortSceneGroup();
			// Example: a group value of 3 with color value 1 gives CardList_OrderBy_3_1, and with
			// no color it gives CardList_OrderBy_3.
			string playerPrefsKeyforOrderBy = string.Format("CardList_OrderBy_{0}", (int)sceneGroup);
			string playerPrefsKeyforWhere = string.Format("CardList_Where_{0}",(int)sceneGroup);
			if( color != null )
			{
				playerPrefsKeyforOrderBy += "_" + (int)color;
				playerPrefsKeyforWhere += "_" + (int)color;
			}
			// The order outlasts a restart through PlayerPrefs. The filter goes only to the
			// in-memory dictionary.
			PlayerPrefs.SetInt( playerPrefsKeyforOrderBy, (int)orderBy );
			dicLastWhere[playerPrefsKeyforWhere] = (int)where;
			//Where
			switch( where )
			{
			case CardList.WhereType.All:
				cards.AddRange( cardsToFilterAndSort );
				break;
			case CardList.WhereType.Power:
				cards.AddRange( cardsToFilterAndSort.Where(c => c.card_type == CardType.red ) );
				break;
			case CardList.WhereType.Tech:
				cards.AddRange( cardsToFilterAndSort.Where(c => c.card_type == CardType.green ) );
				break;
			case CardList.WhereType.Speed:
				cards.AddRange( cardsToFilterAndSort.Where(c => c.card_type == CardType.blue ) );
				break;
			case CardList.WhereType.Akatsuki:
				// The chapter filters compare MCharaDetail.group_name with fixed strings, so every
				// card needs MCharaDetail set.
				cards.AddRange( cardsToFilterAndSort.Where(c => c.MCharaDetail.group_name == "暁の章" ));
				break;
			case CardList.WhereType.Kure:
				cards.AddRange( cardsToFilterAndSort.Where(c => c.MCharaDetail.group_name == "暮の章" ));
				break;
			case CardList.WhereType.Yoi:
				cards.AddRange( cardsToFilterAndSort.Where(c => c.MCharaDetail.group_name == "宵の章" ));
				break;
			default:
				throw new Exception("Invalid WhereType: " + where);
			}
			//ソート
			IOrderedEnumerable<CardSummaryDto> enumerator;
			switch( orderBy )
			{
			case CardList.OrderByType.Rarity:
				enumerator = cards.OrderBy( c => c.rarity).ThenBy( c => c.original_rarity);
				break;
			case CardList.OrderByType.Level:
				enumerator = cards.OrderBy( c => c.card_level);
				break;
			case CardList.OrderByType.GetDateTime:
				enumerator = cards.OrderBy( c => c.card_number);
				break;
			case CardList.OrderByType.TotalAttributes:
				enumerator = cards.OrderBy( c => c.total_attributes);
				break;
			case CardList.OrderByType.LimitBreakCount:
				enumerator = cards.OrderBy( c => c.limit_break);
				break;
			case CardList.OrderByType.Power:
				enumerator = cards.OrderBy( c => c.power);
				break;
			case CardList.OrderByType.Tech:
				enumerator = cards.OrderBy( c => c.technique);
				break;
			case CardList.OrderByType.Speed:
				enumerator = cards.OrderBy( c => c.speed);
				break;
			case CardList.OrderByType.CardTreeAchievementRate:
				enumerator = cards.OrderBy( c => 
				{
					// The rate is the number of opened nodes over the tree's pattern node count.
					// For example, opened_node_id_list "3,8,11" with 12 nodes gives 3/12 = 0.25,
					// and an empty list gives 0.
					int totalCardTreeNodeCount = c.MCard.MCardTree.MCardTreePatternNodes.Count;
					int achievedCardTreeNodeCount = string.IsNullOrEmpty(c.opened_node_id_list) ? 0 : c.opened_node_id_list.Split(',').Length;
					return (float)achievedCardTreeNodeCount / (float)totalCardTreeNodeCount;
				});
				break;
			case CardList.OrderByType.Character:
				enumerator = cards.OrderBy( c => c.character_id );
				break;
			default:
				throw new Exception("Invalid OrderByType: " + orderBy);
			}
			enumerator = enumerator.ThenBy( c => c.rarity).ThenBy( c => c.m_card_id).ThenBy( c => c.limit_break);
			cards = enumerator.ToList();
			if( isDescending )
			{
				// Reversing the whole ascending list also reverses the tie-breakers, so ties come
				// out by descending rarity, m_card_id and limit_break.
				cards.Reverse();
			}
			if( isSelectableFirst )
			{
				// OrderByDescending is stable, so selectable cards (true) move to the front while
				// each group keeps the order built above.
				cards = cards.OrderByDescending( c => c.IsSelectable ).ToList();
			}
			return cards;
		}

		/// <summary>
		/// Fills up to 5 quest slots from the recommended order, skipping duplicate m_card_id
		/// values. The callback gets false when the result equals beforeCardList, and otherwise
		/// whether the change request succeeded.
		/// </summary>
		public static IEnumerator CoSetRecommendedQuestDeck(int deck_number,List<CardSummaryDto>  beforeCardList, System.Action<bool> callback)
		{
			// カードリストを取得する
			var cardListDto = new CardListDto();
			cardListDto.card_list = CardManager.UCardList;

			var cardList = new List<CardSummaryDto>(cardListDto.card_list);
			// Sorts a copy, so CardManager.UCardList keeps its own order;
			// QuestDeckEditRecommendedSort sets the pick priority.
			cardList.Sort(new QuestDeckEditRecommendedSort());

			bool hasDiff = false;

			var members = new List<CardSummaryDto>();

			for(int i = 0; i < 5; i++)
			{
				// 上録り候補として、レベルMAXでなく、(メインデッキでも、サーバーから送られてきた5枚の中でも)重複のないカードを選定。
				// 全員が編成されており、これ以上録れない場合は候補が見つからないのでnull。こうなった場合はループを抜ける
				CardSummaryDto card = GetCardNotMaxLevelAndNotIncludedInSecondListFromFirstList(cardList,members);
				if(card == null)
				{
					break;
				}

				members.Add(card);

				// 元々編成されていたカードのboxId(beforeCardList)と比較して、変更があるかどうかを確認する。
				if( 
					(beforeCardList.Count <= i || beforeCardList[i] == null) ||
					(i < beforeCardList.Count && beforeCardList[i] != null && beforeCardList[i].card_number != card.card_number)
				)
				{
					// Set when slot i is missing or null in beforeCardList, or holds a different
					// card_number. Only the first members.Count slots are compared, so five old
					// cards whose first three match three picks count as no change.
					hasDiff = true;
				}
			}

			// Also reached when no card could be picked, because hasDiff stays false with zero
			// members.
			if(!hasDiff)
			{
				// 変更がない場合は、「既に上録りを適用しています」のアラートを表示して終了
				yield return AlertManager.ShowConfirmAlertAndWait( SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("quest_deck_select_already_auto_edited"));
				if(callback != null) callback(false);
				yield break;
			}

			// 上録り
			var card_numbers = members.Select(m => m.card_number).ToList();
			var api = new QuestDeckMemberChangeApi();
			// Posts the picks in slot order as a JSON array of card_number values, for example
			// [101,205,330], with key quest and the deck number.
			api.AddPostParameter( new Tuple<string,int,string>("quest",deck_number,LitJson.JsonMapper.ToJson(card_numbers)) );
			
			bool succeeded = false;
			// succeeded stays false unless the connection callback reports success.
			yield return api.ConnectAndWait<BaseDto>( (suc,dto) => succeeded = suc );
			
			if(callback != null) callback(succeeded);
		}

		/// <summary>
		/// With a color and no saved order, the default order is Level; otherwise it comes from
		/// GetDefaultOrderByType for the current scene. The filter defaults to All.
		/// </summary>
		public static void SelectDefaultSortConditions( out CardList.OrderByType orderByOut, out CardList.WhereType whereOut, CardType? color = null)
		{
			CardList.OrderByType? orderBy = null;
			CardList.WhereType? where = null;

			// 現在のシーンからソートグループを取得する
			SortSceneGroup sceneGroup = SceneTransitionManager.currentScene.ToSortSceneGroup();
			// Only logs; the keys are still built from NoCardSort and the lookup goes on.
			if(sceneGroup == SortSceneGroup.NoCardSort)
			{
				//カード表示のできない画面で、カードソートが呼ばれてしまっていた場合
				Debug.LogError("カードソート機能が存在しないはずの画面で、カードソート機能が呼び出されました.");
			}

			string playerPrefsKeyforOrderBy = string.Format("CardList_OrderBy_{0}", (int)sceneGroup);
			string playerPrefsKeyforWhere = string.Format("CardList_Where_{0}",(int)sceneGroup);
			if( color != null )
			{
				playerPrefsKeyforOrderBy += "_" + (int)color;
				playerPrefsKeyforWhere += "_" + (int)color;
			}
			// -1 marks an order key that FilterAndSort has never saved.
			int orderByInt = PlayerPrefs.GetInt( playerPrefsKeyforOrderBy, -1 );
			if( orderByInt != -1)
			{
				orderBy = (CardList.OrderByType)orderByInt;
			}
			if( dicLastWhere.ContainsKey(playerPrefsKeyforWhere) )
			{
				where = (CardList.WhereType)dicLastWhere[playerPrefsKeyforWhere];
			}
			if( color != null )
			{
				orderByOut = (orderBy != null) ? (CardList.OrderByType)orderBy : CardList.OrderByType.Level;
			}else{
				orderByOut = (orderBy != null) ? ((CardList.OrderByType)orderBy) : GetDefaultOrderByType(SceneTransitionManager.currentScene);
			}
			whereOut = (where != null) ? (CardList.WhereType)where : CardList.WhereType.All;
		}

		//firstList に有って、secondList になく、レベル最大でないものを探す。だめだったらレベル最大のものも含めて探す
		public static CardSummaryDto GetCardNotMaxLevelAndNotIncludedInSecondListFromFirstList(List<CardSummaryDto> firstList, List<CardSummaryDto> secondList)
		{
			// Uniqueness is by m_card_id, so two copies of one card are never both picked. Null
			// entries in secondList are ignored, and firstList order decides which match wins.
			var result = firstList.FirstOrDefault(card =>
				!(secondList.Any(c => c != null && c.m_card_id == card.m_card_id)) &&
				!(card.card_level == card.MCardRare.GetMaxLevelConsideredLimitBreak(card.limit_break)));
			// The fallback lets max-level cards fill a slot once no other candidate is left. The
			// result is null only when firstList is empty or every card in it shares an m_card_id
			// with secondList.
			if(result == null)
			{
				result = firstList.FirstOrDefault(card => !(secondList.Any(c => c != null && c.m_card_id == card.m_card_id)));
			}
			return result;
		}


		/// <summary>
		/// SelectDefaultSortConditions uses this when nothing is saved and no color is given.
		/// </summary>
		public static CardList.OrderByType GetDefaultOrderByType(SceneType sceneType)
		{
			switch(sceneType)
			{
			case SceneType.EvolveCardList:
				return CardList.OrderByType.LimitBreakCount;
			default:
				return CardList.OrderByType.Rarity;
			}
		}
	}
}
