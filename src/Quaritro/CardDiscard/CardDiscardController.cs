/*
 * Runs the card discard screen: the player multi-selects cards from a filtered and sorted list,
 * sees the medal total for the selection and confirms the discard in a popup. OnEnterScene first
 * handles the FirstCardDiscard tutorial when its guide step is 9 and requires user data.
 * CoGetAndRefresh then wires the buttons and draws the list, and later card list changes run it
 * again. The selector's onChangeSelection fills _cardsSelected, which drives the counters, the
 * medal total and whether discard and deselect are enabled. After a confirmed discard, the chosen
 * cards are dropped from _cards and the list is redrawn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Quaritro.Card;
using Quaritro.CardList;
using Quaritro.Common;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Tutorial;
using Quaritro.Guide;

namespace Quaritro.CardDiscard
{
	public class CardDiscardController : SceneControllerBase
	{
		/// <summary>
		/// Static handle assigned to this instance in OnEnterScene.
		/// </summary>
		public static CardDiscardController Main { get; private set; }

		/// <summary>
		/// チュートリアルポップアップを表示するガイドステップ
		/// </summary>
		private const int GuideStepShowPopup = 9;

		[Header ("Prefab")]
		[SerializeField]
		private SortConditionsPopup pfSortConditions;
		[SerializeField]
		private CardDiscardConfirmPopup pfCardDiscardConfirmPopup;
		[SerializeField]
		private CardDetailController pfCardDetailPopup;
		[SerializeField]
		private TutorialPopup pfTutorialPopup;

		[Header ("V-U4")]
		[SerializeField]
		private CardListSelectorView vu4CardSelector;
		
		[Header ("Button")]
		[SerializeField]
		private Button pbSort;
		[SerializeField]
		private Button pbAsc;
		[SerializeField]
		private Button pbDesc;
		[SerializeField]
		private Button pbDiscard;
		[SerializeField]
		private Button pbDeselect;

		[Header ("Label")]
		[SerializeField]
		private Text lbCardCount;
		[SerializeField]
		private Text lbMedalToGet;
		[SerializeField]
		private Text lbSortButton;
		[SerializeField]
		private Text lbCardStock;


		// ==================== Member variables ====================
		private OrderByType _orderBy = OrderByType.Rarity;
		private WhereType _where = WhereType.All;
		/// <summary>
		/// Descending by default; pbAsc and pbDesc both flip it.
		/// </summary>
		private bool _desc = true;
		private CardListDto _cardListDto;
		private List<CardSummaryDto> _cards;
		private List <CardSummaryDto> _cardsDisplay = new List<CardSummaryDto>();
		/// <summary>
		/// Replaced wholesale by the selector's onChangeSelection list; an empty list disables
		/// discard and deselect.
		/// </summary>
		private List <ThumbnailDrawData> _cardsSelected = new List<ThumbnailDrawData>();

		/// <summary>
		/// Card Discard Confirm Popup's instance
		/// </summary>
		private CardDiscardConfirmPopup _cardDiscardConfirmPopup;

		/// <summary>
		/// Total price of the selected cards; for example, two cards priced 100 and 250 give 350.
		/// The total is zero when nothing is selected.
		/// </summary>
		public int MedalToGet
		{
			get
			{
				if (_cardsSelected.Count == 0)
				{
					return 0;
				}
				else
				{
					int sum = 0;
					_cardsSelected.ForEach(c => sum += c.price);
					return sum;
				}
			}
		}

		/// <summary>
		/// シーン開始処理。
		/// </summary>
		public override IEnumerator OnEnterScene()
		{
			Main = this;
			yield return base.OnEnterScene();

			CardListUtil.SelectDefaultSortConditions(out _orderBy, out _where);

			// When the popup is due, the tutorial image is registered and downloaded before
			// anything else, so it is ready when ShowTutorialPopupIfNeeded opens the popup.
			if (ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.FirstCardDiscard) ==
			    GuideStepShowPopup) {
				TextureLoader.Default.RegisterDownloadInfo(
					"tutorial/body/Img_Tutorial_Popup_Card_Discard_1.png");
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
			}
			bool isSuccess = false;
			// The callback records whether user data is available. Without it, the scene stops
			// here and no list or listeners are set up.
			yield return ContentsDataManager.Instance.RequestUserDataIfNull ((bool suc) => {
				isSuccess = suc;
			});
			if (!isSuccess)
			{
				yield break;
			}
			yield return ShowTutorialPopupIfNeeded ();	
			yield return CoGetAndRefresh();
			// Registered after the first draw and tied to this game object; each later card list
			// change re-runs CoGetAndRefresh.
			ContentsDataManager.Instance.AddOnCardListChangedListener (this.gameObject, () => {
				StartCoroutine (CoGetAndRefresh ());
			});
		}

		private IEnumerator ShowTutorialPopupIfNeeded () {
			if (ContentsDataManager.Instance.UserData.GetGuideStep (GuideType.FirstCardDiscard) !=
			    GuideStepShowPopup) {
				yield break;
			}
			// ProceedGuideStep is awaited before the popup is created; the popup then shows the
			// single image downloaded in OnEnterScene.
			yield return ContentsDataManager.Instance.UserData.ProceedGuideStep (GuideType.FirstCardDiscard);
			var popup = UpperViewManager.CreateAndShow<TutorialPopup>(pfTutorialPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
			var popupDataList = new List<TutorialPopupData> {
				new TutorialPopupData ("Img_Tutorial_Popup_Card_Discard_1.png"),
			};
			popup.tutorialPopupListerView.SetItemList (popupDataList);
			popup.onTapCloseButton.AddListener (() => {
				UpperViewManager.HideAndDestroy (popup.gameObject);
			});
		}

		/// <summary>
		/// ソート
		/// </summary>
		public void Sort(OrderByType orderBy, WhereType where)
		{
			_orderBy = orderBy;
			_where = where;
			Refresh();
		}
		public void RefreshForDiscardAfter() 
		{
			// Removes from _cards each card whose card_number matches a selected thumbnail, then
			// redraws; it is called from the confirm popup's callback.
			_cardsSelected.ForEach (dicard => {
				_cards.RemoveAll (i => i.card_number == dicard.card_number );
			});
			Refresh();
		}

		/// <summary>
		/// Get And Refresh
		/// </summary>
		public IEnumerator CoGetAndRefresh() {
			_cardListDto = null;
			_cardListDto = new CardListDto();

			// _cards and the DTO's card_list hold the same reference taken from CardManager.
			_cardListDto.card_list = this._cards = CardManager.UCardList;

			// Each listener list is cleared before adding, so repeated runs from the
			// card-list-changed event leave one handler per control.
			pbDiscard.onClick.RemoveAllListeners();
			pbDiscard.onClick.AddListener(() => {
				_cardDiscardConfirmPopup = UpperViewManager.CreateAndShow<CardDiscardConfirmPopup>(pfCardDiscardConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
				// The confirm popup receives the current selection and the full list; on a true
				// result the discarded cards are removed locally and the view is redrawn.
				_cardDiscardConfirmPopup.Init(_cardsSelected, _cardListDto.card_list, (isDiscard) =>
					{
					if(isDiscard)
						{
							RefreshForDiscardAfter();
						}
					});
			});

			pbSort.onClick.RemoveAllListeners();
			pbSort.onClick.AddListener(() => {
				var sortConditionsPopup = UpperViewManager.CreateAndShow<SortConditionsPopup>(pfSortConditions, UpperViewMode.Popup, UpperViewLayer.Popup);
				// Passes Sort as the callback, so closing the popup applies the choice to this
				// screen.
				sortConditionsPopup.Initialize(_orderBy, _where, Sort);
			});

			pbAsc.onClick.RemoveAllListeners();
			pbAsc.onClick.AddListener(() => {
				// Both direction buttons toggle the same flag; RefreshButtons then shows only the
				// button that matches the new state.
				_desc = !_desc;
				Refresh();
			});
			pbDesc.onClick.RemoveAllListeners();
			pbDesc.onClick.AddListener(() => {
				_desc = !_desc;
				Refresh();
			});
			vu4CardSelector.onChangeSelection.RemoveAllListeners();

			vu4CardSelector.onChangeSelection.AddListener((List<ThumbnailDrawData> selectedData) =>
			{
				// The selector's list replaces the stored selection, and only the buttons and
				// labels refresh; the item list is not redrawn.
				_cardsSelected = selectedData;
				RefreshButtons();
			});
			vu4CardSelector.onLongTapItem.RemoveAllListeners();
			vu4CardSelector.onLongTapItem.AddListener((cell, data) =>
			{
				new CardDetailApi(data.card_number).Connect<CardDetailDto>((suc, dto) =>
				{
					// A failed detail request opens nothing.
					if (!suc) return;
					var cardDetailPopup = UpperViewManager.CreateAndShow<CardDetailController>(pfCardDetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
					// A null callback is passed here, while the card list screen passes one that
					// reloads the list.
					cardDetailPopup.Initialize (dto.card_detail, false, null, false, _cards, dto.is_enable_evolve);
				});
			});
			pbDeselect.onClick.RemoveAllListeners();
			pbDeselect.onClick.AddListener(() =>
			{
				vu4CardSelector.SetSelection(null, false);
			});

			NavigationController.Instance.SetBackButtonCallback(() =>
				{
						// Returns to the previous scene when history allows, otherwise to
						// CharaMenu.
						if (SceneTransitionManager.CanBackScene())
						{
							SceneTransitionManager.BackScene();
						}
						else
						{
							SceneTransitionManager.GotoScene(SceneType.CharaMenu);
						}
				});
			Refresh();
			yield break;
		}
		/// <summary>
		/// 表示を更新。
		/// </summary>
		public void Refresh()
		{
			// Redraws the list, updates buttons and labels, and closes a confirm popup that is
			// still open. A destroyed popup compares equal to null in Unity, so the close is
			// skipped once the popup is gone.
			RepaintItems();
			RefreshButtons ();
			if (_cardDiscardConfirmPopup != null) {
				UpperViewManager.HideAndDestroy (_cardDiscardConfirmPopup.gameObject);
			}
		}

		private void RefreshButtons ()
		{
			// pbAsc shows in ascending order and pbDesc in descending order, so one of them is
			// visible at a time.
			pbAsc.gameObject.SetActive(!_desc);
			pbDesc.gameObject.SetActive(_desc);
			lbCardCount.text = StringUtil.CreateCommaSeparatedNumber (_cardsSelected.Count);
			// Shows total owned against the limit, for example "120/300", while lbCardCount counts
			// the selection.
			lbCardStock.text = CardManager.GetCount () + "/" + ContentsDataManager.Instance.playerData.card_limit;
			pbDiscard.interactable = _cardsSelected.Count > 0;
			pbDeselect.interactable = _cardsSelected.Count > 0;
			lbMedalToGet.text = StringUtil.CreateCommaSeparatedNumber (MedalToGet);
		}

		/// <summary>
		/// カードを並び替える。
		/// プレハブの影響を受けて決まるサイズを準備。
		/// アイテム一つずつに、サイズを指定。
		/// </summary>
		protected virtual void RepaintItems()
		{
			// Rebuilds the display list from _cards using the current filter, order and direction.
			_cardsDisplay = CardListUtil.FilterAndSort(_cards, _where, _orderBy, _desc);
			lbSortButton.text = EnumUtil.GetDescription(_orderBy);
			// A card can be selected for discard only when it is not protected and its deck_list
			// is null or empty; the flag is written onto the entries of _cardsDisplay.
			_cardsDisplay.ForEach (c => _cardsDisplay[_cardsDisplay.IndexOf (c)].IsSelectable =
			 !c.protect_flag &&  
				(c.deck_list == null ||
				c.deck_list.Count == 0)
			);

			// Each card becomes a thumbnail whose is_selectable mirrors the rule above, and null
			// is passed as the selection.
			vu4CardSelector.SetItemListWithSelection(_cardsDisplay.ConvertAll(c => new ThumbnailDrawData(c, 0.82f, DefaultThumbnailType.NoImage, new bool[] { true, true, false, true, true })
				{
					is_selectable = c.IsSelectable
				}
			), null);
		}
	}
}
