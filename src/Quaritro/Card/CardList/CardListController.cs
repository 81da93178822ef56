/*
 * Shows the player's cards in a selector with sort, filter and direction controls, and opens a
 * card detail popup on tap or long tap. OnEnterScene loads the default sort conditions and then
 * runs GetAndRefresh, which reads the list from CardManager, rewires every button and selector
 * listener and draws the list. The sort state lives in _orderBy, _where and the visibility of
 * AscImage, and RepaintItems reads all three to filter and order the cards. The sort popup returns
 * its choice through Sort, and the detail popup's callback re-runs GetAndRefresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Quaritro.Common;
using RALDATOR.UpperView;
using Quaritro.Card;
using Quaritro.CardList;

namespace Quaritro.Card.CardList
{
	public class CardListController : SceneControllerBase
	{
		/// <summary>
		/// Assigned to this instance in OnEnterScene.
		/// </summary>
		public CardListController Main { get; private set; }

		/// <summary> プレハブ：並べ替えパネルポップアップ </summary>
		[SerializeField] private SortConditionsPopup pfSortConditions;
		/// <summary> プレハブ：カード詳細 </summary>
		[SerializeField] private CardDetailController DetailController;

		/// <summary> カード一覧セレクター </summary>
		[HeaderAttribute("Selector")]
		[SerializeField]
		protected CardListSelectorView Selector;

		/// <summary> ボタン：並べ替え </summary>
		[HeaderAttribute("Button")]
		[SerializeField]
		private Button SortButton;
		/// <summary> ボタン：昇降順 </summary>
		[SerializeField]
		private Button AscDescButton;
		
		/// <summary> ラベル：カード所持数 </summary>
		[HeaderAttribute("Label")]
		[SerializeField]
		private Text CardCount;
		/// <summary> ラベル：ソート条件 </summary>
		[SerializeField]
		private Text lbSortButton;
		
		/// <summary> イメージ：レア度昇順アイコン </summary>
		[HeaderAttribute("Image")]
		[SerializeField]
		private Image AscImage;
		/// <summary> イメージ：レア度降順アイコン </summary>
		[SerializeField]
		private Image DescImage;

		/// <summary>選択可能を先頭に持ってくる設定するか</summary>
		public bool isSelectableFirst = false;

		/// <summary>カード一覧データ。</summary>
		private CardListDto Dto;
		/// <summary>
		/// Card list as read from CardManager in GetAndRefresh; RepaintItems filters and sorts it
		/// into DisplayCardList without replacing it.
		/// </summary>
		protected List<CardSummaryDto> CardList;
		/// <summary>
		/// Filtered and sorted view of CardList that is handed to the selector; it is rebuilt on
		/// every RepaintItems.
		/// </summary>
		protected List<CardSummaryDto> DisplayCardList = new List<CardSummaryDto>();
		protected OrderByType _orderBy = OrderByType.Rarity;
		private WhereType _where = WhereType.All;
		private NavigationController _navigator;

		public override IEnumerator OnEnterScene()
		{
			Main = this;
			yield return base.OnEnterScene();
			// Fills the sort order and filter with their defaults before GetAndRefresh, so the
			// first RepaintItems uses them.
			CardListUtil.SelectDefaultSortConditions(out _orderBy, out _where);
			_navigator = NavigationController.Instance;
			yield return GetAndRefresh();
		}

		/// <summary>
		/// Reloads the list and rewires every listener. Each handler list is cleared first, so
		/// repeated calls, such as the one made from the detail popup's callback, leave one
		/// listener per event.
		/// </summary>
		public IEnumerator GetAndRefresh()
		{
			Dto = new CardListDto ();
			Dto.card_list = this.CardList = CardManager.UCardList;
			// Shows owned count against the player's limit; for example, 120 cards with a limit of
			// 300 gives "120/300".
			CardCount.text = Dto.card_count + "/" + ContentsDataManager.Instance.playerData.card_limit;

			_navigator.SetBackButtonCallback(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.CharaMenu);
			});

			SortButton.onClick.RemoveAllListeners();
			SortButton.onClick.AddListener(() => {
				var sortConditionsPopup = UpperViewManager.CreateAndShow<SortConditionsPopup>(pfSortConditions, UpperViewMode.Popup, UpperViewLayer.Popup);
				// No callback is passed, so on close the popup finds a CardListController in the
				// scene and calls its Sort with the chosen conditions.
				sortConditionsPopup.Initialize(_orderBy, _where);
			});

			AscDescButton.onClick.RemoveAllListeners();
			AscDescButton.onClick.AddListener(() =>
			{
				// Flips AscImage first, then sets DescImage to the opposite of AscImage's new
				// state, so the two icons end up in opposite states; RepaintItems reads AscImage
				// to pick the direction.
				AscImage.gameObject.SetActive(!AscImage.IsActive());
				DescImage.gameObject.SetActive(!AscImage.IsActive());
				RepaintItems(true);
			});

			Selector.onTapItem.RemoveAllListeners();
			Selector.onTapItem.AddListener((cell, data) =>
			{
				// Fetches the card's detail before any popup opens; the tap and long-tap handlers
				// share this path and differ only in which virtual method receives the result.
				new CardDetailApi(data.card_number).Connect<CardDetailDto>((suc, dto) =>
					{
						OnSelectCard(dto.card_detail, dto.is_enable_evolve);
					});
			});
			Selector.onLongTapItem.RemoveAllListeners();
			Selector.onLongTapItem.AddListener((cell, data) =>
			{
				new CardDetailApi(data.card_number).Connect<CardDetailDto>((suc, dto) =>
					{
						OnLongTapCard(dto.card_detail, dto.is_enable_evolve);
					});
			});
			
			// Every refresh starts in descending order: the ascending icon is hidden and the
			// descending one shown before drawing.
			AscImage.gameObject.SetActive(false);
			DescImage.gameObject.SetActive(true);
			RepaintItems(true);
			yield break;
		}

		/// <summary>
		/// ソート
		/// </summary>
		public void Sort(OrderByType orderBy, WhereType where)
		{
			Debug.Log(string.Format("OrderBy:{0} Where:{1}", orderBy, where));
			_orderBy = orderBy;
			_where = where;
			// Passes false, so RepaintItems uses SetItemList rather than rebuilding the selection.
			RepaintItems(false);
		}

		/// <summary>
		/// カード選択時。
		/// </summary>
		protected virtual void OnSelectCard(CardSummaryDto detail, bool isEnableEvolve)
		{
			// The popup gets a callback that restarts GetAndRefresh, so the list is reloaded from
			// CardManager when the popup calls back; Dto.card_list is passed along with the card.
			var cardDetailPopup = UpperViewManager.CreateAndShow <CardDetailController>(DetailController, UpperViewMode.Popup, UpperViewLayer.Popup);
			cardDetailPopup.Initialize(detail, false, () => StartCoroutine(GetAndRefresh()), false, Dto.card_list, isEnableEvolve);
		}

		/// <summary>
		/// Long-tap hook for derived controllers; the base does the same as OnSelectCard.
		/// </summary>
		protected virtual void OnLongTapCard(CardSummaryDto detail, bool isEnableEvolve)
		{
			var cardDetailPopup = UpperViewManager.CreateAndShow <CardDetailController>(DetailController, UpperViewMode.Popup, UpperViewLayer.Popup);
			cardDetailPopup.Initialize(detail, false, () => StartCoroutine(GetAndRefresh()), false, Dto.card_list, isEnableEvolve);
		}

		/// <summary>
		/// カードを並び替える。
		/// 
		/// プレハブの影響を受けて決まるサイズを準備。
		/// アイテム一つずつに、サイズを指定。
		/// </summary>
		protected virtual void RepaintItems(bool resetSelection)
		{
			// The direction comes from the icon state: a hidden AscImage means descending, which
			// is the state GetAndRefresh sets.
			DisplayCardList = CardListUtil.FilterAndSort(this.CardList, _where, _orderBy, !AscImage.IsActive(), isSelectableFirst);
			// Runs the derived-class reordering hook on the filtered result before it reaches the
			// selector.
			SortCustom(out DisplayCardList);

			if (lbSortButton != null)
			{
				lbSortButton.text = EnumUtil.GetDescription(_orderBy);
			}
			// Only in the AwakeCardList, LevelUpCardList, TreeCardList and EvolveCardList scenes
			// is each card's IsSelectable copied onto its thumbnail; other scenes keep the
			// thumbnail's default.
			bool isCheckSelectable = SceneTransitionManager.currentScene == SceneType.AwakeCardList ||
				SceneTransitionManager.currentScene == SceneType.LevelUpCardList ||
				SceneTransitionManager.currentScene == SceneType.TreeCardList ||
				SceneTransitionManager.currentScene == SceneType.EvolveCardList;
			// A reset call rebuilds the items together with a null selection; otherwise only the
			// items are replaced.
			if(resetSelection)
			{
				Selector.SetItemListWithSelection(DisplayCardList.ConvertAll(c => 
				{ 
					var thumbnailData = new ThumbnailDrawData(c, 1f, DefaultThumbnailType.NoImage, new bool[] { true, true, true, true, true }); 
					if (isCheckSelectable) thumbnailData.is_selectable = c.IsSelectable;
					return thumbnailData;
				}), null);
			}
			else
			{
				Selector.SetItemList(DisplayCardList.ConvertAll(c => 
				{ 
					var thumbnailData = new ThumbnailDrawData(c, 1f, DefaultThumbnailType.NoImage, new bool[] { true, true, true, true, true }); 
					if (isCheckSelectable) thumbnailData.is_selectable = c.IsSelectable;
					return thumbnailData;
				}));
			}
		}

		/// <summary>
		/// 表示用カードリストを独自に並び替える。
		/// 
		/// 基底クラスの実装は並び替えずにそのまま返す。
		/// 派生クラスがオーバーライドしていればその結果を返す。
		/// </summary>
		protected virtual void SortCustom(out List<CardSummaryDto> cardList)
		{
			// The caller passes DisplayCardList itself as the out argument, so this assignment
			// leaves it as it was.
			cardList = DisplayCardList;
		}
	}
}
