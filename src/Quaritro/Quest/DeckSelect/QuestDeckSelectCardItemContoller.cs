/*
 * Shows one slot of a quest deck as a large card thumbnail, with the character's intimacy rank and
 * experience bar beside it. Initialize binds the slot to a card index in the deck and creates the
 * thumbnail under this object on first use, wiring a flick gesture to the scene's main controller.
 * Tapping opens a card list popup in which each owned card is marked selectable or not against the
 * current deck, and the picked card goes to the callback given to Initialize. Long-tapping fetches
 * and shows details for the slot's card.
 */
using System;
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.DeckEdit;
using Quaritro.Card.DeckEdit.QuestDeckEdit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Quest.DeckSelect {

    public class QuestDeckSelectCardItemContoller : MonoBehaviour {

        [SerializeField]
        private CardDetailController pfCardDetailPopup;


        [SerializeField]
        private DeckEditCardListController CardListPopup;


        [SerializeField]
        private GameObject cardThumbnail;

        [SerializeField]
        private GameObject TrustObj;


        [SerializeField]
        private Text lbKizunaRank;


        [SerializeField]
        private Slider slKizunaExp;

        private CardSummaryDto CardData = null;
        private Action<BigThumbnailItemController, ThumbnailDrawData> Callback;
        private QuestDeckDto DeckData = null;
        private BigThumbnailItemController thumbnailController;


        /// <summary>
        /// cardIndex must be within card_list. A null entry means an empty slot, drawn with no
        /// image.
        /// </summary>
        public void Initialize(QuestDeckDto deckData, int cardIndex, Action<BigThumbnailItemController, ThumbnailDrawData> callback) {
            CardData = deckData.card_list[cardIndex];
            DeckData = deckData;
            Callback = callback;
            // On a repeat call the existing child thumbnail is reused, so only the first call
            // instantiates the prefab and adds the flick handler.
            thumbnailController = GetComponentInChildren<BigThumbnailItemController>();
            if (thumbnailController == null) {
                GameObject newObj = Instantiate(cardThumbnail, transform);
                newObj.transform.localPosition += new Vector3(16f, -18f);
                thumbnailController = newObj.GetComponent<BigThumbnailItemController>();
                var flickInput = thumbnailController.gameObject.AddComponent<FlickInput>();
                flickInput.onFlick.AddListener(dir => {
                    QuestDeckSelectController.Main.OnFlick(dir);
                });
            }
            // The third draw flag is true only when the scene parameter is an IPlace whose area is
            // a festival area. A parameter of another type logs the cast error and leaves the flag
            // false.
            bool isFes = false;
            if (SceneTransitionManager.currentSceneParam != null) {
                try {
                    IPlace ipl = (IPlace)SceneTransitionManager.currentSceneParam;
                    isFes = (ipl.area != null && ipl.area.IsFes);
                } catch (InvalidCastException e) {
                    Debug.LogError(e.Message + "@" + e.StackTrace);
                }
            }

            thumbnailController.StartDrawData(new ThumbnailDrawData(CardData, 0.8f, DefaultThumbnailType.NoImage, new bool[] { true, true, isFes }));
            SetButtonEvent();

            // For an empty slot, the intimacy panel two levels above the rank label is hidden.
            if (CardData == null) {
                lbKizunaRank.transform.parent.parent.gameObject.SetActive(false);
            } else {
                // First throws if the deck has no intimacy entry for the card's character.
                QuestDeckListDto.CharaIntimacy intimacy = deckData.CharaIntimacyList.First(c => c.m_chara_id == CardData.character_id);
                lbKizunaRank.transform.parent.parent.gameObject.SetActive(true);
                lbKizunaRank.text = intimacy.intimacy.current.ToString();
                slKizunaExp.value = (float)intimacy.intimacy_exp.progress;
            }
        }


        private void SetButtonEvent() {

            // Clearing the listeners first keeps repeated Initialize calls from stacking tap
            // handlers.
            thumbnailController.onClick.RemoveAllListeners();
            thumbnailController.onClick.AddListener(() => {
                var cardList = CardManager.UCardList;

                foreach (var card in cardList) {
                    // A card is blocked when another card in the deck, with a different
                    // card_number, shares its m_card_id, unless that id is the one in this slot,
                    // because swapping this slot frees that id. For example, the deck holds id 5
                    // in another slot and this slot holds id 7: other id 5 cards are blocked,
                    // while id 7 cards stay selectable.
                    card.IsSelectable = !DeckData.card_list.Exists(c =>
                                           c != null
                                           && c.card_number != card.card_number
                                           && c.m_card_id == card.m_card_id
                                           && (CardData == null || !card.m_card_id.Equals(CardData.m_card_id))
                                       );
                    // The exact card already in this slot is not offered again.
                    card.IsSelectable = card.IsSelectable && (CardData == null || !CardData.card_number.Equals(card.card_number));
                    card.DisplayDeckCategory = "quest";
                    // int.Parse throws if deck_number is not an integer string.
                    card.DisplayDeckNumber = int.Parse(DeckData.deck_number);
                }

                DeckEditCardListController deckEditCardListController = UpperViewManager.CreateAndShow(this.CardListPopup);
                deckEditCardListController.Initialize(cardList, (controller, newCardData) => {
                    if (Callback != null) {
                        Callback(controller, newCardData);
                    }
                });
            });

            thumbnailController.onLongTap.RemoveAllListeners();
            thumbnailController.onLongTap.AddListener(() => {
                // An empty slot has no card to show details for.
                if (CardData == null) {
                    return;
                }
                var api = new CardDetailApi(CardData.card_number);
                api.Connect<CardDetailDto>((suc, dto) => {
                    // If the request fails, no popup is shown.
                    if (!suc) {
                        return;
                    }
                    var popup = UpperViewManager.CreateAndShow(pfCardDetailPopup);
                    popup.Initialize(dto.card_detail, false, null, false, CardManager.UCardList, dto.is_enable_evolve);
                });
            });
        }

    }
}
