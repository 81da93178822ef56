/*
 * Runs the quest deck editing scene. On entering the scene, it loads all quest decks and marks
 * which one is the main deck and which one a quest is using. It then draws the tabs and the chosen
 * deck. Picking a tab, or a change to the card list, reloads or redraws the view. SetMainDeck lets
 * QuestDeckController save a new main deck through the static Main instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckEditController : SceneControllerBase
    {
        /// <summary>
        /// -1 means no deck is chosen yet. The first load picks the main deck, and later reloads
        /// keep the chosen index.
        /// </summary>
        private int deckIndex = -1;

        [Header("子コントローラ")]
        [SerializeField] QuestDeckEditTabController TabController = null;
        [SerializeField] QuestDeckController DeckController = null;

        public static QuestDeckEditController Main { get; private set; }

        QuestDeckListDto Dto = null;
        private List<CardSummaryDto> CardList = null;

        public override IEnumerator OnEnterScene()
        {
            Main = this;
            yield return base.OnEnterScene();
            yield return GetAndRefresh();
        }

        IEnumerator GetAndRefresh()
        {
            Dto = null;
            bool succceeded = false;
            yield return new QuestDeckListApi().ConnectAndWait<QuestDeckListDto>((bool suc, QuestDeckListDto dto) =>
            {
                succceeded = suc;
                // Each deck gets the list-wide intimacy list so that its slot views can look up
                // their characters.
                foreach (QuestDeckDto deck_list in dto.deck_list)
                {
                    deck_list.CharaIntimacyList = dto.chara_intimacy_list;
                }

                Dto = dto;
            });
            if (!succceeded) yield break;
            CardList = CardManager.UCardList;
            Dto.deck_list.ForEach(d =>
            {
                // Deck numbers are strings compared with the default and active numbers from the
                // response.
                d.MainFlag = d.deck_number == Dto.default_quest_deck_number;
            });
            Dto.deck_list.ForEach(d =>
            {
                d.QuestPlayingFlag = d.deck_number == Dto.active_quest_deck_number;
            });
            if (deckIndex == -1)
            {
                deckIndex = Dto.deck_list.FindIndex(d => d.MainFlag == true);
            }
            Refresh();
        }

        void Refresh()
        {
            CardList.ForEach(c =>
            {
                c.DisplayDeckCategory = DeckCategory.quest.ToString();
                // Cards are tagged with the tab position plus one, so index 0 gives deck number 1.
                c.DisplayDeckNumber = deckIndex + 1;
            });

            // Tabs are made on the first refresh and kept after it.
            TabController.Initialize(Dto, (int newDeckIndex) =>
            {
                deckIndex = newDeckIndex;
                Refresh();
            });
            DeckController.Refresh(Dto.deck_list[deckIndex], CardList);

            RALDATOR.SingletonMonoBehaviourWithCreator<Quaritro.Common.NavigationController, Quaritro.Common.NavigationController.Factory>.Instance.SetBackButtonCallback(
                () => RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.DeckMenu)
            );

            // Any change to the card list starts a full reload of the decks.
            SingletonBehaviour<ContentsDataManager>.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                // 再取得
                StartCoroutine(GetAndRefresh());
            });
        }

        public void SetMainDeck(string deck_number)
        {
            StartCoroutine(CoSetMainDeck(deck_number));
        }

        private IEnumerator CoSetMainDeck(string deck_number)
        {
            // No response callback is used. Once the request finishes, MainFlag moves to the given
            // deck across the whole list, and the shown deck is redrawn from stored data.
            var api = new DeckSetDefaultApi("quest", deck_number);
            yield return api.ConnectAndWait<DeckSetDefaultDto>(null);
            Dto.deck_list.ForEach(d =>
            {
                d.MainFlag = d.deck_number == deck_number;
            });
            DeckController.Refresh(null, null);
        }
    }
}
