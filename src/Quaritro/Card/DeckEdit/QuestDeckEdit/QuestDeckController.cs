/*
 * Shows one quest deck on the edit screen and wires up its buttons. The scene controller passes
 * the chosen deck and the card list into Refresh. Refresh fills one slot view per card, sets the
 * name label, and switches the auto-fill, remove and set-main buttons by the deck's flags. Slot
 * edits, auto-fill and removal each send the five slot card numbers to the organize endpoint and
 * then call Refresh again, so DeckData and CardList hold the deck and list drawn last. Setting the
 * main deck is handed to QuestDeckEditController.Main.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckController : MonoBehaviour
    {
        [Header("Prefab")]
        [SerializeField] private DeckNameEditPopup pfDeckNameEditPopup;

        [SerializeField] private GameObject CardObject;
        [SerializeField] private GameObject MainDeck;

        [Header("Button")]
        [SerializeField] private Button pbEditDeckName;
        [SerializeField] private Button AutoDeckEditButton;
        [SerializeField] private Button SetMainDeckButton;
        [SerializeField] private Button CardRemoveButton;

        [Header("Input")]
        [SerializeField] private Text DeckNameInput;

        /// <summary>
        /// Slot views are made on the first Refresh, and later calls reuse them by index, so a
        /// later deck must not have more slots than the first deck had.
        /// </summary>
        List<QuestDeckEditCardController> CardControllerList;
        private QuestDeckDto DeckData;
        private IList<string> NgWordList;

        private string NewDeckName;
        private List<CardSummaryDto> CardList;

        /// <summary>
        /// Each button's normal sprite is read once, before any swap, so the button can switch back
        /// from the disabled sprite.
        /// </summary>
        private Sprite activeAutoButton;
        private Sprite activeRemoveButton;
        private Sprite activeMainButton;

        /// <summary>
        /// These are the keys of the organize request; ToString gives the member name, for example
        /// deck_number.
        /// </summary>
        private enum ParameterKey
        {
            members,
            deck_category,
            deck_number
        }

        public void Refresh(QuestDeckDto deckData, List<CardSummaryDto> cardList)
        {
            // Null arguments fall back to the stored deck and list. CoSetMainDeck calls
            // Refresh(null, null) to redraw the same deck after its flags change.
            if (deckData == null)
            {
                deckData = DeckData;
            }
            if (cardList == null)
            {
                cardList = CardList;
            }

            CardList = cardList;
            DeckData = deckData;
            // On the first call, the template is cloned once per slot and then hidden, so only the
            // clones show.
            if (CardControllerList == null)
            {
                CardControllerList = new List<QuestDeckEditCardController>();
                for (var i = 0; i < deckData.card_list.Count; i++)
                {
                    CreateCardObject(deckData.card_list[i], i, deckData);
                }
                CardObject.SetActive(false);
            }
            else
            {
                // cardIndex is copied on each pass so that each closure writes to its own slot.
                for (var i = 0; i < deckData.card_list.Count; i++)
                {
                    var cardIndex = i;
                    CardControllerList[i].Initialize(deckData.card_list[i], i, deckData,
                        newCardData =>
                        {
                            // This runs after a slot view's change is saved. It stores the new
                            // card, takes the fresh list from CardManager, tags each card with
                            // this deck's number, redraws and hides the loading view. deck_number
                            // must parse as an int.
                            DeckData.card_list[cardIndex] = (CardSummaryDto)newCardData;
                            CardList = CardManager.UCardList;
                            CardList.ForEach(c =>
                            {
                                c.DisplayDeckCategory = DeckCategory.quest.ToString();
                                c.DisplayDeckNumber = int.Parse(deckData.deck_number);
                            });
                            Refresh(deckData, CardList);
                            RALDATOR.UpperView.LoadingViewManager.Hide(RALDATOR.UpperView.LoadingType.Default);
                        }, cardList);
                }
            }

            DeckNameInput.text = deckData.deck_name;

            // The listeners are cleared first because Refresh runs after every change, and
            // AddListener alone would stack the handlers.
            pbEditDeckName.onClick.RemoveAllListeners();
            pbEditDeckName.onClick.AddListener(() =>
            {
                RALDATOR.UpperView.UpperViewManager.CreateAndShow(pfDeckNameEditPopup, RALDATOR.UpperView.UpperViewMode.Popup, RALDATOR.UpperView.UpperViewLayer.Popup).Init(deckData.deck_name, (newDeckName) =>
                {
                    // No response callback is given, so the label is updated here rather than on a
                    // reply.
                    var api = new DeckEditNameApi(deckData.deck_category, deckData.deck_number, newDeckName);
                    api.Connect<DeckEditNameDto>(null);

                    deckData.deck_name = newDeckName;
                    DeckNameInput.text = deckData.deck_name;
                });
            });

            if (activeAutoButton == null)
            {
                activeAutoButton = AutoDeckEditButton.image.sprite;
            }
            // While a quest uses this deck, only the sprite changes. The tap handlers check
            // QuestPlayingFlag and show the forbidden-edit alert.
            AutoDeckEditButton.image.sprite = deckData.QuestPlayingFlag ? AutoDeckEditButton.spriteState.disabledSprite : activeAutoButton;
            AutoDeckEditButton.GetComponentInChildren<Text>().color = deckData.QuestPlayingFlag ? Color.white : SiteConfig.TextMainColor;
            AutoDeckEditButton.onClick.RemoveAllListeners();
            AutoDeckEditButton.onClick.AddListener(OnAutoDeckEditButtonTapped);

            if (activeRemoveButton == null)
            {
                activeRemoveButton = CardRemoveButton.image.sprite;
            }
            CardRemoveButton.image.sprite = deckData.QuestPlayingFlag ? CardRemoveButton.spriteState.disabledSprite : activeRemoveButton;
            // Removing is offered only for a deck that is not the main one and has at least one
            // filled slot.
            CardRemoveButton.interactable = !deckData.MainFlag && DeckData.card_list.Any(x => x != null);
            CardRemoveButton.onClick.RemoveAllListeners();
            CardRemoveButton.onClick.AddListener(OnCardRemoveButtonTapped);

            if (activeMainButton == null)
            {
                activeMainButton = SetMainDeckButton.image.sprite;
            }
            SetMainDeckButton.image.sprite = deckData.QuestPlayingFlag ? SetMainDeckButton.spriteState.disabledSprite : activeMainButton;
            SetMainDeckButton.onClick.RemoveAllListeners();
            SetMainDeckButton.onClick.AddListener(() =>
            {
                // A main deck needs every slot filled, so any empty slot shows an alert and
                // nothing is sent.
                if (DeckData.QuestPlayingFlag)
                {
                    ShowForbiddenDeckEditAlertPopup();
                    return;
                }
                else if (deckData.card_list.Contains(null))
                {
                    RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                        title: SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                        message: SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_set_main_alert"),
                        closeCallback: null,
                        layer: RALDATOR.UpperView.UpperViewLayer.Alert,
                        sizeType: RALDATOR.UpperView.AlertManager.SizeType.Small);
                    return;
                }
                QuestDeckEditController.Main.SetMainDeck(deckData.deck_number);
            });
            // The current main deck cannot be set again, and the main-deck marker is shown only
            // for it.
            SetMainDeckButton.interactable = !deckData.MainFlag;
            MainDeck.SetActive(deckData.MainFlag);
        }

        /// <summary>
        /// Clones the slot template under the same parent, initializes it for one slot, and appends
        /// it to CardControllerList.
        /// </summary>
        private void CreateCardObject(CardSummaryDto cardData, int cardIndex, QuestDeckDto deckData)
        {
            var clone = Instantiate(CardObject, CardObject.transform.parent);
            var cardController = clone.GetComponent<QuestDeckEditCardController>();
            cardController.Initialize(cardData, cardIndex, DeckData,
                newCardData =>
                {
                    DeckData.card_list[cardIndex] = (CardSummaryDto)newCardData;
                    CardList = CardManager.UCardList;
                    CardList.ForEach(c =>
                    {
                        c.DisplayDeckCategory = "quest";
                        c.DisplayDeckNumber = int.Parse(deckData.deck_number);
                    });
                    Refresh(deckData, CardList);
                    RALDATOR.UpperView.LoadingViewManager.Hide(RALDATOR.UpperView.LoadingType.Default);
                }, CardList);
            CardControllerList.Add(cardController);
        }

        /// <summary>
        /// Auto-fills the slots from the sorted card list. The slots are saved only if some slot
        /// now holds a different card than before.
        /// </summary>
        private void OnAutoDeckEditButtonTapped()
        {
            if (DeckData.QuestPlayingFlag)
            {
                ShowForbiddenDeckEditAlertPopup();
                return;
            }
            // The old slots are saved first, then every slot is cleared, so the picker sees only
            // the cards picked in this pass.
            var tempCardList = new List<CardSummaryDto>();
            tempCardList.AddRange(DeckData.card_list);
            for (var i = 0; i < DeckData.card_list.Count; i++)
            {
                DeckData.card_list[i] = null;
            }

            var tempCardList2 = new List<CardSummaryDto>();
            tempCardList2.AddRange(CardList);
            // The list is copied before sorting so that CardList keeps its order. The sort puts
            // higher rarity first, then higher level, then favorites.
            tempCardList2.Sort(new QuestDeckEditRecommendedSort());

            var isUpdate = false;
            // The loop is fixed at five slots, so card_list must have at least five entries.
            for (var i = 0; i < 5; i++)
            {
                // The picker gets the sorted copy and the slots filled so far in this pass.
                var card = CardListUtil.GetCardNotMaxLevelAndNotIncludedInSecondListFromFirstList(tempCardList2, DeckData.card_list);
                // If no card qualifies, the slot stays empty.
                if (card == null)
                {
                    DeckData.card_list[i] = null;
                }
                else
                {
                    DeckData.card_list[i] = card;
                    // A slot counts as changed if it held no card before or held a different
                    // card_number. For example, old slots [A, B, empty] with picks [A, B, C] set
                    // isUpdate at slot 2. A slot that stays empty never counts.
                    if (tempCardList.Count <= i || tempCardList[i] == null ||
                        i < tempCardList.Count && tempCardList[i] != null && tempCardList[i].card_number != card.card_number)
                    {
                        isUpdate = true;
                    }
                }
            }

            // If the picks match the old slots, the already-filled notice is shown and nothing is
            // sent.
            if (!isUpdate)
            {
                RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                    title: SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    message: SingletonBehaviour<ExternalTextController>.Instance.GetText("quest_deck_select_already_auto_edited"),
                    closeCallback: null,
                    layer: RALDATOR.UpperView.UpperViewLayer.Alert,
                    sizeType: RALDATOR.UpperView.AlertManager.SizeType.Small);
                return;
            }

            IApi api = new QuestDeckMemberChangeApi();
            api.PostParameter.Add(ParameterKey.deck_category.ToString(), DeckCategory.quest.ToString());
            api.PostParameter.Add(ParameterKey.deck_number.ToString(), DeckData.deck_number);
            // members lists the card numbers of the five slots, with 0 for an empty slot.
            api.PostParameter.Add(ParameterKey.members.ToString(), new JsonArray<int> {
                DeckData.card_list[0]!=null? DeckData.card_list[0].card_number : 0,
                DeckData.card_list[1]!=null? DeckData.card_list[1].card_number : 0,
                DeckData.card_list[2]!=null? DeckData.card_list[2].card_number : 0,
                DeckData.card_list[3]!=null? DeckData.card_list[3].card_number : 0,
                DeckData.card_list[4]!=null? DeckData.card_list[4].card_number : 0
            });
            // Nothing is redrawn on failure. On success, the card list is read again and the deck
            // is redrawn.
            api.Connect<BaseDto>((suc1, resp) =>
            {
                if (!suc1) return;
                CardList = CardManager.UCardList;
                Refresh(DeckData, CardList);
            });
        }

        /// <summary>
        /// This is the shared alert for edits tried while a quest is using this deck.
        /// </summary>
        private void ShowForbiddenDeckEditAlertPopup()
        {
            RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                title: SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                message: SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_forbidden_edit_alert"),
                closeCallback: null,
                layer: RALDATOR.UpperView.UpperViewLayer.Popup,
                sizeType: RALDATOR.UpperView.AlertManager.SizeType.Small);
        }

        private void OnCardRemoveButtonTapped()
        {
            if (DeckData.QuestPlayingFlag)
            {
                ShowForbiddenDeckEditAlertPopup();
                return;
            }

            // Empties the first five slots locally and sends five zeros as members.
            for (var i = 0; i < 5; i++)
            {
                DeckData.card_list[i] = null;
            }

            IApi api = new QuestDeckMemberChangeApi();
            api.PostParameter.Add(ParameterKey.deck_category.ToString(), DeckCategory.quest.ToString());
            api.PostParameter.Add(ParameterKey.deck_number.ToString(), DeckData.deck_number);
            api.PostParameter.Add(ParameterKey.members.ToString(), new JsonArray<int> {
                0,
                0,
                0,
                0,
                0
            });
            api.Connect<BaseDto>((suc1, resp) =>
            {
                if (!suc1) return;
                CardList = CardManager.UCardList;
                Refresh(DeckData, CardList);
            });
        }
    }
}
