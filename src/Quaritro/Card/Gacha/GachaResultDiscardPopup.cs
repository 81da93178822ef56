/*
 * Lets the player pick cards from the draw and convert them into medals. Init loads the cards into
 * the selector and wires its selection event and the three buttons. Refresh recomputes the before
 * and after medal labels from the selection. CoDiscard sends the selected card numbers, then shows
 * a result popup whose close handler closes this popup too.
 */
namespace Quaritro.Card.Gacha
{
    using Quaritro.CardDiscard;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR;
    using RALDATOR.UpperView;

    public class GachaResultDiscardPopup : PopupBase
    {
        [Header("Prefab")]
        [SerializeField]
        CardDiscardResultPopup pfCardDiscardResultPopup;
        [SerializeField]
        CardDetailController pfCardDetailPopup;

        [Header("V-U4")]
        [SerializeField]
        CardListSelectorView vu4CardSelector;

        [Header("Button")]
        [SerializeField]
        Button pbYes;
        [SerializeField]
        Button pbNo;
        [SerializeField]
        Button pbDeselect;

        [Header("Label")]
        [SerializeField]
        Text lbMedalBefore;
        [SerializeField]
        Text lbMedalAfter;

        List<CardSummaryDto> _cards = new List<CardSummaryDto>();
        List<ThumbnailDrawData> _cardsToDiscard = new List<ThumbnailDrawData>();

        public GachaResultDiscardPopup() { }

        /// <summary>
        /// This is the sum of the selected cards' prices. Selecting cards priced 100, 100 and 50
        /// gives 250.
        /// </summary>
        public int MedalToGet => _cardsToDiscard.Sum(c => c.price);

        public void Init(List<CardSummaryDto> cardsToDiscard)
        {
            _cards = cardsToDiscard;
            // The list is the caller's list, not a copy, so the caller's DTOs are also marked
            // selectable.
            _cards.ForEach(c => { c.IsSelectable = true; });
            vu4CardSelector.SetItemList(_cards.ConvertAll(c => new ThumbnailDrawData(c, 1, DefaultThumbnailType.NoImage, new bool[] { false,false,true,false,false,false,true })));

            // Each listener is cleared before being added, so calling Init again does not stack
            // handlers.
            vu4CardSelector.onChangeSelection.RemoveAllListeners();
            vu4CardSelector.onChangeSelection.AddListener(selectedData =>
            {
                _cardsToDiscard = selectedData;
                Refresh();
            });

            pbYes.onClick.RemoveAllListeners();
            pbYes.onClick.AddListener(() => StartCoroutine(CoDiscard()));

            pbNo.onClick.RemoveAllListeners();
            pbNo.onClick.AddListener(() => HideAndDestroySelf());

            pbDeselect.onClick.RemoveAllListeners();
            pbDeselect.onClick.AddListener(() => { vu4CardSelector.SetSelection(null); });

            Refresh();
        }

        private void Refresh()
        {
            lbMedalBefore.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.medal_count);
            lbMedalAfter.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.medal_count + MedalToGet);

            // Yes and Deselect are usable only while at least one card is selected.
            pbYes.interactable = _cardsToDiscard.Count > 0;
            pbDeselect.interactable = _cardsToDiscard.Count > 0;
        }

        IEnumerator CoDiscard()
        {
            CardDiscardDto cardDiscardDto = null;

            CardDiscardApi cardDiscardApi = new CardDiscardApi(_cardsToDiscard.Select(c => c.card_number).ToList());
            bool succeeded = false;

            yield return cardDiscardApi.ConnectAndWait<CardDiscardDto>((suc, dto) => {
                succeeded = suc;
                cardDiscardDto = dto;
            });
            // On failure the popup stays open with its selection kept, so the player can try
            // again.
            if (!succeeded) { yield break; }

            var popup = UpperViewManager.CreateAndShow<CardDiscardResultPopup>(pfCardDiscardResultPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            popup.Init(
                closeCallback_: () =>
                {
                    // The discard screen's data is refreshed first where that screen is open (not on GachaResult), then this popup closes.
                    if (CardDiscardController.Main != null) StartCoroutine(CardDiscardController.Main.CoGetAndRefresh());
                    HideAndDestroySelf();
                }
            );
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (pbNo != null)
            {
                // Back goes through No's listener, so it closes the popup the same way as pressing
                // No.
                pbNo.onClick.Invoke();
            }
        }
    }
}
