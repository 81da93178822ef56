/*
 * Draws one deck slot and handles taps on it. Initialize stores the slot's card, index, deck, the
 * shared card list and a save callback, then DisplayUpdate fills the intimacy rank, the gauge and
 * the big thumbnail. A tap opens the member-change popup. The chosen card is written into the
 * deck, swapping places if it already sits in another slot. All five slots are then sent to the
 * organize endpoint, and on success the callback from QuestDeckController redraws the deck. A long
 * tap loads and shows the card's detail.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckEditCardController : MonoBehaviour
    {
        /// <summary>
        /// These are the request keys, turned into strings with ToString.
        /// </summary>
        private enum ParameterKey
        {
            members,
            deck_category,
            deck_number,
            card_number
        }

        [SerializeField] DeckEditCardListController MemberChangePopup;
        [SerializeField] GameObject _thumbnail;
        [SerializeField] CardDetailController DetailController;
        [SerializeField] Text TrustLevel;
        [SerializeField] Slider TrustGauge;
        [SerializeField] Text lbKizunaRank;
        [SerializeField] Slider slKizunaExp;

        CardSummaryDto CardData;
        private int CardIndex;
        private QuestDeckDto DeckData;
        private UnityEngine.Events.UnityAction<ThumbnailDrawData> Callback;
        private System.Collections.Generic.List<CardSummaryDto> CardList;

        public void Initialize(CardSummaryDto cardData, int cardIndex, QuestDeckDto deckData, UnityEngine.Events.UnityAction<ThumbnailDrawData> callback, System.Collections.Generic.List<CardSummaryDto> cardList)
        {
            this.CardData = cardData;
            this.DeckData = deckData;
            // The callback is invoked only after the organize request succeeds.
            this.Callback = callback;
            this.CardList = cardList;
            this.CardIndex = cardIndex;
            DisplayUpdate(deckData, cardData);
        }

        void DisplayUpdate(QuestDeckDto deckData, CardSummaryDto cardData)
        {
            if (cardData != null)
            {
                CardData = cardData;

                // First throws if the deck's intimacy list has no entry for this character.
                // progress is divided by 100, so a progress of 45 gives a gauge value of 0.45.
                var intimacy = deckData.CharaIntimacyList.First(c => c.m_chara_id == CardData.character_id);
                lbKizunaRank.text = intimacy.intimacy.current.ToString();
                slKizunaExp.value = intimacy.intimacy_exp.progress / 100f;
            }
            // The rank and gauge group is hidden for an empty slot.
            lbKizunaRank.transform.parent.gameObject.SetActive(cardData != null);

            var _bigThumbnail = GetComponentInChildren<BigThumbnailItemController>();
            // The thumbnail is cloned from _thumbnail only once; later updates reuse the child
            // found here.
            if (_bigThumbnail == null)
            {
                var thumbnailObject = Instantiate(_thumbnail, transform);
                _bigThumbnail = thumbnailObject.GetComponent<BigThumbnailItemController>();
            }
            var thumbnailData = new ThumbnailDrawData(cardData, 1.0f, DefaultThumbnailType.NotSet, new bool[] { true, true });
            // The thumbnail is not selectable while a quest uses this deck.
            thumbnailData.is_selectable = !deckData.QuestPlayingFlag;
            thumbnailData.is_force_enable_tap = true;
            _bigThumbnail.StartDrawData(thumbnailData);
            _bigThumbnail.onClick.RemoveAllListeners();
            _bigThumbnail.onClick.AddListener(OnTapCard);

            _bigThumbnail.onLongTap.RemoveAllListeners();
            _bigThumbnail.onLongTap.AddListener(OnLongTapCard);
        }

        void OnTapCard()
        {
            if (DeckData.QuestPlayingFlag)
            {
                RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                    title: SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                    message: SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_forbidden_edit_alert"),
                    closeCallback: null,
                    layer: RALDATOR.UpperView.UpperViewLayer.Popup,
                    sizeType: RALDATOR.UpperView.AlertManager.SizeType.Small);
                return;
            }

            foreach (var card in CardList)
            {
                // A card is blocked when another slot holds a different copy with the same
                // m_card_id, unless that id is the id of this slot's own card. For example, if
                // slot 0 holds card #10 with id 3, tapping the empty slot 1 blocks #11 with id 3.
                // Tapping slot 0 allows #11 as a replacement.
                card.IsSelectable = !DeckData.card_list.Exists(c => c != null && (c.card_number != card.card_number && c.m_card_id == card.m_card_id && (CardData == null || card.m_card_id != CardData.m_card_id)));

                // The card already in this slot is also blocked.
                card.IsSelectable = card.IsSelectable && (CardData == null || card.card_number != CardData.card_number);
            }

            var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow(MemberChangePopup, RALDATOR.UpperView.UpperViewMode.Popup, RALDATOR.UpperView.UpperViewLayer.Popup);
            // The parent raycaster stays off until the popup reports it has opened, so taps on the
            // screen behind it are ignored meanwhile.
            var raycaster = GetComponentInParent<UnityEngine.UI.GraphicRaycaster>();
            raycaster.enabled = false;
            popup.onOpenedPopup.RemoveAllListeners();
            popup.onOpenedPopup.AddListener(() =>
            {
                raycaster.enabled = true;
            });
            popup.Initialize(CardList, new UnityEngine.Events.UnityAction<BigThumbnailItemController, ThumbnailDrawData>((controller, newCardData) =>
            {
                // If the chosen card already sits in another slot, the two slots swap. For
                // example, with slots [A, B], tapping slot 0 and choosing B gives [B, A].
                var existNewCard = DeckData.card_list.Find(cardData => cardData != null && cardData.card_number == newCardData.card_number);
                if (existNewCard != null)
                {
                    var oldIndex = DeckData.card_list.IndexOf(existNewCard);
                    var tempCard = DeckData.card_list[CardIndex];
                    DeckData.card_list[CardIndex] = (CardSummaryDto)newCardData;
                    DeckData.card_list[oldIndex] = tempCard;
                }
                else
                {
                    DeckData.card_list[CardIndex] = (CardSummaryDto)newCardData;
                }
                IApi api = new QuestDeckMemberChangeApi();
                api.PostParameter.Add(ParameterKey.deck_category.ToString(), DeckCategory.quest.ToString());
                api.PostParameter.Add(ParameterKey.deck_number.ToString(), DeckData.deck_number);
                api.PostParameter.Add(ParameterKey.members.ToString(), new JsonArray<int> {
                    DeckData.card_list[0]!=null? DeckData.card_list[0].card_number : 0,
                    DeckData.card_list[1]!=null? DeckData.card_list[1].card_number : 0,
                    DeckData.card_list[2]!=null? DeckData.card_list[2].card_number : 0,
                    DeckData.card_list[3]!=null? DeckData.card_list[3].card_number : 0,
                    DeckData.card_list[4]!=null? DeckData.card_list[4].card_number : 0
                });
                // Redrawing happens only after the server accepts the change.
                api.Connect<BaseDto>((suc, resp) =>
                {
                    if (!suc) return;
                    Callback.Invoke(newCardData);
                });
            }));
        }

        void OnLongTapCard()
        {
            // An empty slot has no detail to show.
            if (CardData == null)
            {
                return;
            }

            new CardDetailApi(CardData.card_number).Connect<CardDetailDto>((suc, dto) =>
            {
                if (!suc) return;
                var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow(DetailController, RALDATOR.UpperView.UpperViewMode.Popup, RALDATOR.UpperView.UpperViewLayer.Popup);
                popup.Initialize(dto.card_detail, false, null, false, CardList, dto.is_enable_evolve);
            });
        }
    }
}
