/*
 * Shows a sorted list of card thumbnails in a popup, with a close button. A tap on a card is
 * passed to the caller through onSelectCard. A long tap requests that card's detail and, if the
 * request succeeds, opens it in a detail popup. Awake wires the button and list events once.
 * Callers then assign onSelectCard and call SetData to fill the list, optionally marking one card
 * as the current selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System.Linq;
using Quaritro.Card;

namespace Quaritro.MilkHall
{
    /// <summary>
    /// カードを選択するポップアップ
    /// </summary>
    public class SelectCardPopup : PopupBase
    {
		/// <summary>
		/// カード詳細のView
		/// </summary>
		[SerializeField]
		CardDetailController _detailController;

		/// <summary>
		/// カード選択リスト
		/// </summary>
		[SerializeField]
		CardSelector _selector;

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		Button _closeButton;

		/// <summary>
		/// Set-only from outside; if it is left unset, taps on cards do nothing.
		/// </summary>
		public System.Action<ThumbnailDrawData> onSelectCard { private get; set; }

		void Awake()
		{
			// Closing passes null to HideAndDestroySelf, so the popup is dismissed without a
			// result.
			_closeButton.onClick.AddListener(() => HideAndDestroySelf(null));

            // Clearing first leaves this popup's handler as the only tap listener on the selector.
            _selector.onTapItem.RemoveAllListeners();
            _selector.onTapItem.AddListener((cell, cardData) =>
			{
                // Passes the tapped cell's draw data back to the caller; the popup stays open
                // unless the caller closes it.
                onSelectCard?.Invoke(cardData);
			});
			_selector.onLongTapItem.RemoveAllListeners();
			_selector.onLongTapItem.AddListener((cell, cardData) =>
			{
				// The detail is requested by card_number, and the popup opens only after the
				// callback reports success.
				new CardDetailApi(cardData.card_number).Connect<CardDetailDto>((suc, dto) =>
				{
					if (!suc)
					{
						// On a failed request, nothing is shown and the long tap is silently
						// dropped.
						return;
					}
					UpperViewManager.CreateAndShow(_detailController, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Initialize(dto.card_detail, false, null, false, CardManager.UCardList, dto.is_enable_evolve);
				});
			});
		}

		/// <summary>
		/// カードリストを設定
		/// </summary>
		public void SetData(List<CardSummaryDto> cardList, CardSummaryDto selectedCardData)
		{
            // Sorts by total_attributes, highest first, then rarity, highest first, then m_card_id
            // ascending; for example, two cards with equal totals and rarity and ids 5 and 3 are
            // listed as 3, 5.
            var temp = cardList.OrderByDescending(card => card.total_attributes)
                .ThenByDescending(card => card.rarity)
                .ThenBy(card => card.m_card_id)
                .ToList();

            if (selectedCardData != null)
            {
                var currentCard = new List<CardSummaryDto> { selectedCardData };
                // The sorted list and a one-item selection list are built the same way, so the
                // selector can match the current card among the items.
                _selector.SetItemListWithSelection(
                                temp.ConvertAll(
                                    c => new ThumbnailDrawData(
                                        c, 0.9f, DefaultThumbnailType.NoImage, new bool[] { true, false, true, true })
                                    {
                                    // Marks only the list entries whose card_number equals the
                                    // selected card's, so duplicates of that number are all
                                    // flagged.
                                    is_in_deck = c.card_number == selectedCardData.card_number
                                    }),
                                currentCard.ConvertAll(
                                    c => new ThumbnailDrawData(
                                        c, 0.9f, DefaultThumbnailType.NoImage, new bool[] { true, false, true, true })
                                    {
                                        is_in_deck = c.card_number == selectedCardData.card_number
                                    }),
                    false);
            }
            else
            {
                _selector.SetItemList(
                                temp.ConvertAll(
                                    c => new ThumbnailDrawData(
                                        c, 0.9f, DefaultThumbnailType.NoImage, new bool[] { true, false, true, true })
                                    {
                                        // Without a selection, no entry is flagged.
                                        is_in_deck = false
                                    }));
            }
		}


		public override void OnClickBackKey()
		{
			// The base handling runs first; then a simulated close-button click closes the popup
			// the same way a tap on the button does.
			base.OnClickBackKey();

			if (_closeButton != null)
			{
				_closeButton.onClick.Invoke();
			}
		}
    }
}
