/*
 * Builds the favorite deck editing screen. It loads the favorite deck list and the battle deck
 * list, then shows the leader of each of up to three main battle decks as a shortcut into battle
 * deck editing, and one thumbnail per slot of the first favorite deck. Tapping a slot sets which
 * owned cards may be picked and opens a picker. The chosen card replaces the slot, or is swapped
 * with it, in the local deck, the leader flag is reset, and all five members are posted to the
 * server. After a successful post, UpdateDisplay redraws every slot and rebinds its handlers by
 * position.
 */
namespace Quaritro.Card.DeckEdit.FavoriteDeckEdit
{
    using System.Collections;
    using Quaritro.Card;
    using Quaritro.Common;
    using Quaritro.Model;
    using Quaritro.Card.DeckEdit.BattleDeckEdit;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using System.Linq;
    using RALDATOR;
    using RALDATOR.UpperView;

    public class FavoriteDeckEditController : SceneControllerBase
    {
        [SerializeField] private Button ZoomButton = null;

        [SerializeField] private GameObject FavoriteCardObject = null;

        /// <summary>
        /// Picker popup prefab opened by OnTapCard; it is given the whole owned-card list and hands
        /// the chosen card back through its callback.
        /// </summary>
        [SerializeField] private DeckEditCardListController _memberChangePopup = null;
        /// <summary>
        /// Popup prefab that every long-tap handler uses to show the details fetched for one card.
        /// </summary>
        [SerializeField] private CardDetailController _detailController = null;

        /// <summary>
        /// Parent of the favorite slot thumbnails, which are instantiated in slot order.
        /// </summary>
        [SerializeField] private HorizontalLayoutGroup _favoriteLayoutGroup = null;
        /// <summary>
        /// Parent of the battle deck leader shortcuts, at most one per battle deck 1 to 3.
        /// </summary>
        [SerializeField] private HorizontalLayoutGroup _cooperateLayoutGroup = null;

        /// <summary>
        /// Member names become POST keys through ToString, so renaming a member changes the request
        /// sent to the server.
        /// </summary>
        private enum ParameterKey : int
        {
            members,
            deck_category,
            deck_number,
            main_sub,
        }

        /// <summary>
        /// Only deck_list[0] is shown and edited, and the picker callback changes its card_list in
        /// place.
        /// </summary>
        FavoriteDeckListDto Dto;
        /// <summary>
        /// Owned cards passed to the picker and detail popups; OnTapCard rewrites every card's
        /// IsSelectable before each pick.
        /// </summary>
        List<CardSummaryDto> CardList;

        /// <summary>
        /// One controller per favorite slot, in slot order, so UpdateDisplay can treat
        /// ControllerList[i] as slot i.
        /// </summary>
        IList<BigThumbnailItemController> ControllerList = new List<BigThumbnailItemController>();

        /// <summary>
        /// お気に入りデッキ編集画面を開く
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            bool succeeded = false;
            yield return new FavoriteDeckApi().ConnectAndWait<FavoriteDeckListDto>((suc, dto) =>
            {
                succeeded = suc;
                Dto = dto;
            });

            // If the favorite list fails to load, setup stops here and the screen gets no
            // thumbnails, back handler or zoom handler.
            if (!succeeded) { yield break; }

            CardList = CardManager.UCardList;

            BattleDeckListDto battleDeckListDto = null;

            yield return new BattleDeckListApi().ConnectAndWait<BattleDeckListDto>((suc, dto) =>
            {
                succeeded = suc;
                battleDeckListDto = dto;
            });

            // A failed or null battle deck response also ends setup, before any favorite slot is
            // built.
            if (!succeeded || battleDeckListDto == null) { yield break; }

            // Battle decks are numbered from 1, but the zero-based index is what goes to the
            // battle deck edit screen, so deck 2 opens tab 1.
            for (int i = 0; i < 3; i++)
            {
                // Copies the loop variable so each handler captures its own deck index, not the
                // value i has after the loop.
                var index = i;

                var firstOrDefault = battleDeckListDto.deck_list.FirstOrDefault(s => s.deck_number == (index + 1) &&
                                                                                     s.main_sub == MainSub.main);
                if (firstOrDefault == null) { continue; }

                // The first card is treated as the deck's leader; a deck with no main entry or an
                // empty first slot gets no shortcut.
                var leader = firstOrDefault.card_list[0];

                if (leader == null) { continue; }

                var item = Instantiate(FavoriteCardObject, _cooperateLayoutGroup.transform);

                var itemController = item.GetComponent<BigThumbnailItemController>();
                itemController.StartDrawData(new ThumbnailDrawData(leader, 1f, DefaultThumbnailType.NoImage));

                itemController.onClick.AddSingleListener(() =>
                {
                    AlertManager.ShowYesNoAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance
                            .GetText("cooperate_deck_edit_popup_caption"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        (answer) =>
                        {
                            if (!answer) { return; }

                            // Only a "yes" answer leaves the screen; the shortcut opens battle
                            // deck editing on that deck's tab.
                            SceneTransitionManager.GotoScene(SceneType.BattleDeckEdit,
                                new BattleDeckEditController.SceneParams()
                                {
                                    TabIndex = index
                                }, TransitionType.BgChange);
                        }, layer: UpperViewLayer.Popup, sizeType: AlertManager.SizeType.Small);
                });

                itemController.onLongTap.AddSingleListener(() =>
                {
                    new CardDetailApi(leader.card_number).Connect<CardDetailDto>((suc, dto) =>
                    {
                        if (!suc)
                            return;
                        var controller = UpperViewManager.CreateAndShow(_detailController, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                        controller.Initialize(dto.card_detail, allCards: CardList, isEnableEvolve: dto.is_enable_evolve);
                    });
                });
            }

            // One thumbnail is built for each slot, including empty ones, where card is null.
            for (var index = 0; index < Dto.deck_list[0].card_list.Count; index++)
            {
                var item = Instantiate(FavoriteCardObject, _favoriteLayoutGroup.transform);

                var itemController = item.GetComponent<BigThumbnailItemController>();
                var card = Dto.deck_list[0].card_list[index];

                var index1 = index;
                // Slot 0 holds the leader, so its card is flagged before it is drawn.
                if (index == 0)
                {
                    if (card != null)
                    {
                        card.leader_flag = true;
                    }
                }

                // These first handlers capture the card object itself; after a member change,
                // UpdateDisplay replaces them with handlers that read the slot by index.
                itemController.onLongTap.AddListener(() =>
                {
                    if (card == null) { return; }

                    new CardDetailApi(card.card_number).Connect<CardDetailDto>((suc, dto) =>
                    {
                        if (!suc)
                            return;
                        var controller = UpperViewManager.CreateAndShow(_detailController, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                        controller.Initialize(dto.card_detail, allCards: CardList, isEnableEvolve: dto.is_enable_evolve);
                    });
                });

                itemController.onClick.AddListener(() => { OnTapCard(card, index1); });

                item.SetActive(true);

                itemController.StartDrawData(new ThumbnailDrawData(card, 1f, DefaultThumbnailType.NoImage));
                // Added in the same order as card_list, which keeps the slot-to-controller pairing
                // UpdateDisplay depends on.
                ControllerList.Add(itemController);
            }

            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.BackScene();
            });

            // Passes the first favorite deck as the scene parameter;
            // FavoriteDeckZoomController.Awake reads it back.
            ZoomButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.FavoriteDeckZoom, Dto.deck_list[0]);
            });
        }

        /// <summary>
        /// Redraws every slot from the edited deck and assumes ControllerList already holds one
        /// entry per slot.
        /// </summary>
        void UpdateDisplay()
        {
            for (var i = 0; i < Dto.deck_list[0].card_list.Count; i++)
            {
                ControllerList[i].StartDrawData(new ThumbnailDrawData(Dto.deck_list[0].card_list[i],
                    1f, DefaultThumbnailType.NoImage));
                var index = i;

                // Existing listeners are removed first so that repeated member changes do not
                // stack duplicate handlers.
                ControllerList[i].onLongTap.RemoveAllListeners();
                ControllerList[i].onLongTap.AddListener(() =>
                {
                    // The slot is read when the long tap happens, not when the handler is bound,
                    // so swaps made later are picked up.
                    if (Dto.deck_list[0].card_list[index] == null)
                    {
                        return;
                    }

                    new CardDetailApi(Dto.deck_list[0].card_list[index].card_number).Connect<CardDetailDto>((suc, dto) =>
                    {
                        if (!suc)
                            return;
                        var controller = UpperViewManager.CreateAndShow(_detailController, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                        controller.Initialize(dto.card_detail, allCards: CardList, isEnableEvolve: dto.is_enable_evolve);
                    });
                });

                ControllerList[i].onClick.RemoveAllListeners();
                ControllerList[i].onClick.AddListener(() => { OnTapCard(Dto.deck_list[0].card_list[index], index); });
            }
        }

        /// <summary>
        /// Marks which owned cards may fill slot cardIndex, whose current card is cardData (null if
        /// empty), then opens the picker.
        /// </summary>
        void OnTapCard(CardSummaryDto cardData, int cardIndex)
        {
            foreach (var card in CardList)
            {
                // A card is blocked if a different deck card shares its m_card_id, unless that id
                // is the tapped slot's own. For example, with card 101 (id 7) in slot 2 and slot 3
                // tapped, card 102 (id 7) is blocked, but 101 itself stays pickable as a swap.
                card.IsSelectable = !Dto.deck_list[0].card_list.Exists(c => c != null && c.card_number != card.card_number && c.m_card_id == card.m_card_id && (cardData == null || !(card.m_card_id == cardData.m_card_id)));

                // The card already in the tapped slot cannot be chosen again.
                card.IsSelectable = card.IsSelectable && (cardData == null || !(cardData.card_number == card.card_number));

                // For slots after the first, the current leader (if any) cannot be picked.
                card.IsSelectable = card.IsSelectable &&
                                    !(cardIndex > 0 && Dto.deck_list[0].card_list[0]?.card_number == card.card_number);
            }

            UpperViewManager.CreateAndShow(_memberChangePopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Initialize(CardList,
                (controller, newCardData) =>
                {
                    // A picked card that is already in the deck triggers a swap instead of a
                    // duplicate.
                    var sameCardData = Dto.deck_list[0].card_list.Find(card => card != null && card.card_number == newCardData.card_number);

                    if (sameCardData != null)
                    {
                        var sameCardIndex = Dto.deck_list[0].card_list.FindIndex(c => c != null && c.card_number == sameCardData.card_number);
                        // Swap example: slots hold [A, B, C] and slot 0 is tapped. Picking C gives
                        // [C, B, A]. If the tapped slot was empty, C's old slot becomes empty.
                        var changeCardData = Dto.deck_list[0].card_list[cardIndex];

                        Dto.deck_list[0].card_list[cardIndex] = (CardSummaryDto)newCardData;
                        Dto.deck_list[0].card_list[sameCardIndex] = changeCardData;
                    }
                    else
                    {
                        Dto.deck_list[0].card_list[cardIndex] = (CardSummaryDto)newCardData;
                    }

                    // Afterwards, only the card found at position 0 by IndexOf keeps leader_flag
                    // set, so a card moved out of slot 0 loses its flag.
                    Dto.deck_list[0].card_list.ForEach((c) =>
                    {
                        if (c == null) { return; }
                        c.leader_flag = Dto.deck_list[0].card_list.IndexOf(c) == 0;
                    });

                    var memberChange = new FavoriteDeckMemberChangeApi();
                    // nameof yields the literal string "favorite".
                    memberChange.PostParameter.Add(ParameterKey.deck_category.ToString(), nameof(DeckCategory.favorite));
                    memberChange.PostParameter.Add(ParameterKey.deck_number.ToString(),
                        (object)Dto.deck_list[0].deck_number);
                    // Sends exactly slots 0 to 4 in order, leader first, with 0 for an empty slot,
                    // so card_list must hold at least five entries.
                    memberChange.PostParameter.Add(ParameterKey.members.ToString(), new JsonArray<int>
                    {
                        Dto.deck_list[0].card_list[0] != null ? Dto.deck_list[0].card_list[0].card_number : 0,
                        Dto.deck_list[0].card_list[1] != null ? Dto.deck_list[0].card_list[1].card_number : 0,
                        Dto.deck_list[0].card_list[2] != null ? Dto.deck_list[0].card_list[2].card_number : 0,
                        Dto.deck_list[0].card_list[3] != null ? Dto.deck_list[0].card_list[3].card_number : 0,
                        Dto.deck_list[0].card_list[4] != null ? Dto.deck_list[0].card_list[4].card_number : 0,
                    });

                    // The thumbnails are redrawn only after the server reports success; the local
                    // deck has already been changed.
                    memberChange.Connect<BaseDto>((suc, resp) =>
                    {
                        if (!suc) { return; }
                        UpdateDisplay();
                    });
                });
        }
    }
}
