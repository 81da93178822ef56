/*
 * Shows one tower ranking player's deck in a popup, split into a main deck and two sub decks.
 * DrawData checks the player data and picks each deck by its main_sub value. It then hands each
 * card list to SetDeck with one of the three grids in _cardGridList, indexed main, sub1 and sub2,
 * so the list needs at least three entries. SetDeck rebuilds a grid from _cardIconPrototype and
 * makes each filled slot open _cardDetailPopup. A missing deck list, main deck, main card list or
 * first main card is reported through ErrorReportApi and closes the popup without drawing.
 */
using System.Linq;

namespace Quaritro.EventRanking
{
    /// <summary>
    /// タワーイベントランキング編成確認ポップアップ
    /// </summary>
    public class TowerEventRankingDeckPopupController : RALDATOR.UpperView.PopupBase
    {
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button _popupCloseButton;

        [UnityEngine.SerializeField]
        private Quaritro.Card.CardDetailController _cardDetailPopup;

        [UnityEngine.SerializeField]
        private Quaritro.Card.SmallThumbnailItemController _cardIconPrototype;

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<UnityEngine.Transform> _cardGridList;

        public void DrawData(Quaritro.EventRanking.TowerEventRankingPlayerData playerData)
        {
            if (playerData == null || playerData.deck == null)
            {
                ErrorReportApi.SendClientErrorReport("neccesary data is null, so could not show tower deck popup.");
                HideAndDestroySelf();
                return;
            }

            var targetDeck = playerData.deck;
            // FirstOrDefault keeps only the first deck marked main; any later main entries are
            // ignored.
            var mainDeck = targetDeck.FirstOrDefault(x => x.main_sub == Quaritro.Model.MainSub.main);
            if (mainDeck == null || mainDeck.card_list == null)
            {
                ErrorReportApi.SendClientErrorReport("neccesary data is null, so could not show tower deck popup.");
                HideAndDestroySelf();
                return;
            }

            // The first card's type becomes the leader colour for all three grids; an empty main
            // card list or a null first card is reported and closes the popup.
            var firstCard = mainDeck.card_list.FirstOrDefault();
            if (firstCard == null)
            {
                ErrorReportApi.SendClientErrorReport("neccesary data is null, so could not show tower deck popup.");
                HideAndDestroySelf();
                return;
            }

            var type = firstCard.card_type;
            SetDeck(mainDeck.card_list, _cardGridList[0], type);

            // Five null slots that draw as five empty icons when a sub deck is absent; one object
            // serves both sub1 and sub2.
            var emptyDeck = new Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckDto()
            {
                card_list = new System.Collections.Generic.List<Quaritro.Card.CardSummaryDto>()
                {
                    null,
                    null,
                    null,
                    null,
                    null,
                }
            };

            var sub1 = targetDeck.FirstOrDefault(x => x.main_sub == Quaritro.Model.MainSub.sub1);
            if (sub1 == null)
            {
                sub1 = emptyDeck;
            }

            // Sub decks get the main deck's first card type too, so the leader slot of every grid
            // takes the same forced colour.
            SetDeck(sub1.card_list, _cardGridList[1], type);

            var sub2 = targetDeck.FirstOrDefault(x => x.main_sub == Quaritro.Model.MainSub.sub2);
            if (sub2 == null)
            {
                sub2 = emptyDeck;
            }

            SetDeck(sub2.card_list, _cardGridList[2], type);

            // The close button is wired only once every grid is drawn; the early returns above
            // close the popup themselves.
            _popupCloseButton.onClick.AddSingleListener(() =>
            {
                HideAndDestroySelf();
            });
        }

        private void SetDeck(System.Collections.Generic.List<Quaritro.Card.CardSummaryDto> dataList, UnityEngine.Transform cardGrid, Quaritro.Card.CardType leaderType)
        {
            // Removes the icons from any earlier draw before new ones are added, so repeated calls
            // do not pile up icons.
            foreach (UnityEngine.Transform child in cardGrid)
            {
                UnityEngine.GameObject.Destroy(child.gameObject);
            }

            // A null list leaves the grid empty; a list holding nulls instead draws one empty icon
            // per null.
            if (dataList == null)
            {
                return;
            }

            // True only for the first slot in the list, whether or not it holds a card; that slot
            // gets the leader colour and character.
            var first = true;
            foreach (var cardData in dataList)
            {
                var isEmpty = cardData == null;
                if (!isEmpty)
                {
                    // Writes into the caller's card objects: the first card gets leader_flag true
                    // and every other card false.
                    cardData.leader_flag = first;
                }

                var iconController = UnityEngine.GameObject.Instantiate<Quaritro.Card.SmallThumbnailItemController>(_cardIconPrototype, cardGrid);
                var drawData = new Quaritro.Card.ThumbnailDrawData(cardData, 0.9f, Quaritro.Card.DefaultThumbnailType.NoImage, new bool[] { true, true, false, false, false, true });
                if (first)
                {
                    drawData.force_color = leaderType;
                    // The leader icon shows the character of the event that ContentsDataManager
                    // holds as current, not one taken from the card data.
                    drawData.fixed_chara_id = SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_chara_id;
                }

                iconController.DrawData(drawData, Quaritro.Card.CardStatusType.level, true);
                // cardData and isEmpty are locals of this loop pass, so each icon's handler keeps
                // its own slot; empty slots ignore taps.
                UnityEngine.Events.UnityAction action = () =>
                {
                    if (isEmpty)
                    {
                        return;
                    }

                    var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow<Quaritro.Card.CardDetailController>(_cardDetailPopup, RALDATOR.UpperView.UpperViewMode.Popup, RALDATOR.UpperView.UpperViewLayer.Popup);
                    popup.Initialize(cardData, false);
                };
                // Tap and long tap share one handler, and both open the same detail popup.
                iconController.onClick.AddSingleListener(action);
                iconController.onLongTap.AddSingleListener(action);

                if (first)
                {
                    first = false;
                }
            }
        }
    }
}
