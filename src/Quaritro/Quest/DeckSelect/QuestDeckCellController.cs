/*
 * Renders one quest deck in the deck carousel: its name, main-deck icon, rename and auto-organize
 * buttons, and a row of card slots. Slot objects are cloned from a template on the first draw and
 * reused on later draws. Picking a card for a slot updates the deck's card list locally, swapping
 * when the card is already in the deck. It then posts the five-member list to the server and
 * redraws once the call succeeds.
 */
namespace Quaritro.Quest.DeckSelect
{
    using System;
    using System.Collections;
    using System.Linq;
    using Quaritro.Card;
    using Quaritro.Card.DeckEdit;
    using Quaritro.Card.DeckEdit.QuestDeckEdit;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.UI;
    using RALDATOR.UpperView;

    public class QuestDeckCellController : ItemListerCell<QuestDeckDto>
    {
        [Header("Prefab")] [SerializeField]
        private DeckNameEditPopup pfDeckNameEditPopup;

        [SerializeField]
        private GameObject CardObject;

        [SerializeField]
        private Transform CardParent;

        [SerializeField]
        private Text DeckName;

        [SerializeField]
        private Button pbEditDeckName;

        [SerializeField]
        private Button pbOrganizeAuto;

        [SerializeField]
        private GameObject mainDeckIcon;
        private QuestDeckDto DeckData;

        protected override IEnumerator DrawData(QuestDeckDto deck)
        {
            this.DeckData = deck;
            this.DeckName.text = deck.deck_name;

            this.mainDeckIcon.SetActive(deck.MainFlag);

            // Listeners are cleared before new ones are added because DrawData runs again on the
            // same cell, for example after a member change.
            this.pbEditDeckName.onClick.RemoveAllListeners();
            this.pbEditDeckName.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow(this.pfDeckNameEditPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Init(this.DeckData.deck_name, (newDeckName) =>
                {
                    // The rename request is sent without waiting for a reply, and the new name is
                    // shown right away.
                    var api = new DeckEditNameApi(
                        this.DeckData.deck_category,
                        this.DeckData.deck_number,
                        newDeckName);
                    api.Connect<DeckEditNameDto>(null);
                    this.DeckData.deck_name = newDeckName;
                    this.DeckName.text = this.DeckData.deck_name;
                });
            });

            this.pbOrganizeAuto.onClick.RemoveAllListeners();
            this.pbOrganizeAuto.onClick.AddListener(() =>
            {
                // Uses the cell's current deck number, parsed from its string form, and the shared
                // QuestDeckSelectController.Main to run the auto-organize.
                this.StartCoroutine(QuestDeckSelectController.Main.CoOrganizeAuto(int.Parse(this.currentData.deck_number)));
            });

            // オブジェクトまだ
            bool newCard = !this.CardParent.GetComponentsInChildren<QuestDeckSelectCardItemContoller>().Any(c => c != this.CardObject.GetComponent<QuestDeckSelectCardItemContoller>());
            // A first draw is detected by CardParent holding no card controller besides the
            // template's. One clone is then made per card_list entry, placed 152 units apart (the
            // third card sits 304 units right of the template), and the template is hidden.
            if (newCard)
            {
                for (int i = 0; i < this.DeckData.card_list.Count; i++)
                {
                    var card = GameObject.Instantiate(this.CardObject, this.CardParent);
                    var rt = card.GetComponent<RectTransform>();
                    rt.localPosition += new Vector3(152f * i, 0f);

                    var cardController = card.GetComponent<QuestDeckSelectCardItemContoller>();
                    int index = i;
                    this.SetCardData(cardController, index);
                    card.SetActive(true);
                }

                this.CardObject.SetActive(false);
            }
            else
            {
                // Later draws reuse the existing clones in hierarchy order and refill them by
                // index.
                var cards = this.CardParent.GetComponentsInChildren<QuestDeckSelectCardItemContoller>().ToList();
                cards.Remove(this.CardObject.GetComponent<QuestDeckSelectCardItemContoller>());   
                for (int i = 0; i < cards.Count; i++)
                {
                    int index = i;
                    this.SetCardData(cards[index], index);
                }
            }
            yield break;
        }
        private void SetCardData(QuestDeckSelectCardItemContoller controller, int index)
        {
            // The callback receives the card picked for slot index.
            controller.Initialize(DeckData, index, (itemController, newCardData) =>
            {
                var oldData = this.DeckData.card_list.Find(cardData => cardData != null && cardData.card_number == newCardData.card_number);
                if (oldData != null)
                {
                    var oldIndex = this.DeckData.card_list.IndexOf(oldData);
                    var tmpData = this.DeckData.card_list[index];
                    this.DeckData.card_list[index] = (CardSummaryDto)newCardData;
                    this.DeckData.card_list[oldIndex] = tmpData;
                }
                else
                {
                    this.DeckData.card_list[index] = (CardSummaryDto)newCardData;
                }

                // メンバー変更を通知
                IApi api = new QuestDeckMemberChangeApi();
                api.PostParameter.Add(ParameterKey.deck_category.ToString(), DeckCategory.quest.ToString());
                api.PostParameter.Add(ParameterKey.deck_number.ToString(), this.DeckData.deck_number);
                // Members are always sent as five card numbers in slot order, with 0 for an empty
                // slot, so card_list needs at least five entries.
                api.PostParameter.Add(
                    ParameterKey.members.ToString(),
                    new JsonArray<int>()
                    {
                        this.DeckData.card_list[0] != null ? this.DeckData.card_list[0].card_number : 0,
                        this.DeckData.card_list[1] != null ? this.DeckData.card_list[1].card_number : 0,
                        this.DeckData.card_list[2] != null ? this.DeckData.card_list[2].card_number : 0,
                        this.DeckData.card_list[3] != null ? this.DeckData.card_list[3].card_number : 0,
                        this.DeckData.card_list[4] != null ? this.DeckData.card_list[4].card_number : 0
                    });

                api.Connect<BaseDto>((suc, resp) => {
                    // The cell is redrawn only after the server accepts the change.
                    if (!suc)
                    {
                        return;
                    }
                    this.StartDrawData(this.DeckData);
                });
            });
        }

        /// <summary>
        /// The member names, through ToString, serve as the POST parameter keys.
        /// </summary>
        private enum ParameterKey
        {
            members = 0,
            deck_category = 1,
            deck_number = 2
        }
    }
}
