// The deck screens (DeckMenu, QuestDeckEdit, BattleDeckEdit) through the Player and the server stand-in, and the deck rules they rest on.
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Xunit;

namespace Quaritro.Tests
{
    public class DeckTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public DeckTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // Five different cards and a second copy of the first.
        const string Setup = "\"cards\":[1001,2001,3001,7001,7002,1001]";

        static readonly string[] ToDeckMenu = { "tap CardButton", "wait 5", "tap DeckEditButton", "wait 5" };

        static string[] To(string button) { return ToDeckMenu.Concat(new[] { "tap " + button, "wait 5" }).ToArray(); }

        string Decks(PlayerProcess player) { return _server.Admin("player", "{\"uid\":\"" + player.Uid + "\"}"); }

        [Fact]
        public void AQuestDeckFilledByTheAutoButtonIsSavedAndShownOnTheNextVisit()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("QuestDeckEditButton"));
            var deck = HomeSetup.Scene(player.Run("tap AutoDeckEditButton", "wait 3", "tree"), "QuestDeckEdit");
            foreach (var chara in new[] { 1, 2, 3, 71, 72 }) Assert.Contains("nameLabel \"キャラクター" + chara + "\"", deck);
            Assert.Contains("\"deck_category\":\"quest\",\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[1,2,3,4,5]", Decks(player));
            // Nothing left to change: the code's own notice, and nothing sent.
            int from = _server.Log().Length;
            Assert.Contains("すでにおまかせで編成されています。", player.Run("tap AutoDeckEditButton", "wait 2", "tree"));
            Assert.DoesNotContain("deck/organize", _server.Calls(from));
            player.Run("tap OK", "wait 1");

            // Back to the deck menu and in again: the deck comes from the server.
            player.Run("tap backButton", "wait 5");
            deck = HomeSetup.Scene(player.Run(new[] { "tap QuestDeckEditButton", "wait 5", "tree" }), "QuestDeckEdit");
            Assert.Equal(5, deck.Split('\n').Count(l => l.Contains("nameLabel \"キャラクター")));
        }

        // Fewer cards than slots: the auto button leaves the rest empty, also a slot filled by hand before.
        [Fact]
        public void TheAutoButtonWithFewerCardsThanSlotsLeavesTheRestEmpty()
        {
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001]");
            player.Run(To("QuestDeckEditButton"));
            player.Run("tap CardObject(Clone)#3", "wait 3", "tap キャラクター1", "wait 3");
            Assert.Contains("\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[0,0,1,0,0]", Decks(player));
            Assert.DoesNotContain("Exception:", player.Run("tap AutoDeckEditButton", "wait 3"));
            Assert.Contains("\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[1,2,0,0,0]", Decks(player));
        }

        [Fact]
        public void ARenamedDeckKeepsItsNameAndANameWithAnNgWordIsRefused()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("QuestDeckEditButton"));
            int from = _server.Log().Length;
            var tree = player.Run("tap pbEditDeckName", "wait 2", "type ifDeckName たばかろう", "tap pbYes", "wait 1", "tree");
            Assert.Contains("デッキ名にNGワードが含まれています", tree);
            Assert.DoesNotContain("deck/edit_name", _server.Calls(from));

            Assert.Contains("デッキ名は1〜8文字で入力してください", player.Run("tap OK", "wait 1", "type ifDeckName あいうえおかきくけ", "tap pbYes", "wait 1", "tree"));
            tree = player.Run("tap OK", "wait 1", "type ifDeckName はやて", "tap pbYes", "wait 2", "tree");
            Assert.Contains("DeckNameInput \"はやて\"", HomeSetup.Scene(tree, "QuestDeckEdit"));
            Assert.Contains("\"deck_name\":\"はやて\"", Decks(player));
            player.Run("tap backButton", "wait 5");
            Assert.Contains("DeckNameInput \"はやて\"", player.Run("tap QuestDeckEditButton", "wait 5", "tree"));
        }

        [Fact]
        public void AFullDeckBecomesTheDefaultAndADeckWithAnEmptySlotIsRefused()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("QuestDeckEditButton"));
            // The second tab (its off label is the first one shown), its third slot filled by hand with a card the picker shows once scrolled.
            var tree = player.Run("tap Text0", "wait 1", "tap CardObject(Clone)#3", "wait 3", "drag Selector/recycleGridScroll 0 300", "wait 1", "tap キャラクター3", "wait 3",
                "tap SetMainDeckButton", "wait 1", "tree");
            Assert.Equal(new[] { false, true, false, false, false }, HomeSetup.Scene(tree, "QuestDeckEdit").Split('\n').Where(l => l.Contains("TabObject(Clone)")).Select(l => l.Contains("[Toggle on]")));
            Assert.Contains("メンバーがそろっていないデッキはメインに設定できません。", tree);
            Assert.Contains("\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[0,0,0,0,0],\"default\":true", Decks(player));
            Assert.Contains("\"deck_number\":2,\"main_sub\":\"main\",\"deck_name\":\"デッキ2\",\"members\":[0,0,3,0,0]", Decks(player));

            player.Run("tap OK", "wait 1", "tap AutoDeckEditButton", "wait 3", "tap SetMainDeckButton", "wait 2");
            Assert.Contains("\"deck_category\":\"quest\",\"deck_number\":2,\"main_sub\":\"main\",\"deck_name\":\"デッキ2\",\"members\":[1,2,3,4,5],\"default\":true", Decks(player));
            player.Run("tap backButton", "wait 5");
            var deck = HomeSetup.Scene(player.Run("tap QuestDeckEditButton", "wait 5", "tree"), "QuestDeckEdit");
            // The default deck's tab is the one on, and its deck is the one shown, marked main.
            var tabs = deck.Split('\n').Where(l => l.Contains("TabObject(Clone)")).ToList();
            Assert.Equal(new[] { false, true, false, false, false }, tabs.Select(l => l.Contains("[Toggle on]")));
            Assert.Contains("DeckNameInput \"デッキ2\"", deck);
            Assert.Contains("    MainDeck", deck);
        }

        [Fact]
        public void ABattleSquadTakesALeaderOfItsTabsTypeAndTheAutoButtonFillsIt()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("BattleDeckEditButton"));
            // The POWER tab's leader: the picker lists the red cards; 7001 (POWER 60) is the first.
            var tree = HomeSetup.Scene(player.Run("tap cardLayout/CardObject(Clone)", "wait 3", "tap キャラクター71", "wait 1",
                "tap MemberChangePopup(Clone)/okButton", "wait 3", "tree"), "BattleDeckEdit");
            Assert.Contains("TotalValueText \"60\"", tree);
            Assert.Contains("\"deck_category\":\"battle\",\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"\",\"members\":[4,0,0,0,0]", Decks(player));

            // The auto button fills the main squad with five different cards (one copy of 1001), then has nothing to change.
            player.Run("tap AutoDeckEditButton", "wait 3");
            var members = System.Text.RegularExpressions.Regex.Match(Decks(player), "\"battle\",\"deck_number\":1,\"main_sub\":\"main\",[^]]*\\[([0-9,]+)\\]").Groups[1].Value;
            // Card numbers 1 and 6 are both 1001; the leader is the strongest red card.
            var ids = members.Split(',').Select(n => n == "6" ? 1 : int.Parse(n)).ToList();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ids.OrderBy(n => n));
            Assert.Equal(1, ids[0]);
            int from = _server.Log().Length;
            // The squad's link skill (characters 1 and 2 together) is confirmed first.
            Assert.Contains("すでにおまかせで編成されています。", player.Run("tap AutoDeckEditButton", "wait 2", "tap yesButton", "wait 2", "tree"));
            Assert.DoesNotContain("deck/organize", _server.Calls(from));

            player.Run("tap OK", "wait 1", "tap backButton", "wait 5");
            tree = HomeSetup.Scene(player.Run("tap BattleDeckEditButton", "wait 5", "tree"), "BattleDeckEdit");
            Assert.Contains("TotalValueText \"370\"", tree);   // POWER 120 + 70 + 80 + 60 + 40
            // The 技 tab and back to 力, one tap each.
            Assert.Contains("TotalLabel \"技総合値:\"", player.Run("tap TabObject(Clone)#2", "wait 3", "tree"));
            Assert.Contains("TotalValueText \"370\"", player.Run("tap TabObject(Clone)", "wait 3", "tree"));
        }

        [Fact]
        public void AFavouriteDeckKeepsItsCardsRefusesTheLeaderTwiceAndZoomsThem()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("FavoriteDeckEditButton"));
            var tree = HomeSetup.Scene(player.Run("tap favoriteLayoutGroup/FavoriteCardObject(Clone)", "wait 3", "tap キャラクター71", "wait 3", "tree"), "FavoriteDeckEdit");
            Assert.Contains("nameLabel \"キャラクター71\"", tree);
            Assert.Contains("\"deck_category\":\"favorite\",\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"お気に入り1\",\"members\":[4,0,0,0,0]", Decks(player));

            // The second slot's picker does not take the leader: the tap does nothing and nothing is sent.
            int from = _server.Log().Length;
            player.Run("tap favoriteLayoutGroup/FavoriteCardObject(Clone)", "wait 3");
            tree = player.Run("tap キャラクター71", "wait 2", "tree");
            Assert.Contains("memberChangePopup(Clone)", tree);
            Assert.DoesNotContain("deck/organize", _server.Calls(from));
            player.Run("tap memberChangePopup(Clone)/CloseButton", "wait 2");

            // The zoom shows the deck's five places and loads the card's picture.
            from = _server.Log().Length;
            tree = HomeSetup.Scene(player.Run("tap ZoomButton", "wait 8", "tree"), "FavoriteDeckZoom");
            Assert.Equal(5, tree.Split('\n').Count(l => l.Trim() == "CardObject(Clone)"));
            Assert.Contains(_server.Log().Skip(from), l => l.Contains("download /appli/img/card/body/card_7001.png"));

            // Back, and the deck comes again from the server.
            tree = HomeSetup.Scene(player.Run("tap backButton", "wait 6", "tree"), "FavoriteDeckEdit");
            Assert.Contains("nameLabel \"キャラクター71\"", tree);
        }

        // ---- the rules the screens rest on, through the client's own code ----

        static CardSummaryDto Card(int number, int mCardId) { return new CardSummaryDto { card_number = number, m_card_id = mCardId }; }

        static BattleDeckDto Squad(params CardSummaryDto[] cards) { return new BattleDeckDto { card_list = cards.ToList() }; }

        // A squad is set only when it holds its five places, each with a card.
        [Theory]
        [InlineData(5, 0, false, true)]
        [InlineData(5, 1, false, false)]
        [InlineData(4, 0, true, false)]
        public void ASquadIsSetOnlyWithFiveCards(int places, int empty, bool dataError, bool set)
        {
            var squad = Squad(Enumerable.Range(1, places).Select(i => i <= places - empty ? Card(i, 1000 + i) : null).ToArray());
            Assert.Equal(dataError, squad.IsDataError);
            Assert.Equal(set, squad.IsSet);
        }

        [Fact]
        public void ASquadTellsTheSameCardFromASecondCopyOfIt()
        {
            var squad = Squad(Card(1, 1001), Card(2, 2001), null, null, null);
            var copy = Card(6, 1001);
            Assert.True(squad.ContainsSameType(copy));
            Assert.False(squad.Contains(copy));
            Assert.True(squad.Contains(Card(1, 1001)));
            Assert.True(squad.IsSquadLeader(Card(1, 1001)));
            Assert.False(squad.IsSquadLeader(Card(2, 2001)));
        }

        // A battle deck's three squads: one without a leader counts; a deck read with another number of squads does not.
        [Theory]
        [InlineData(3, true)]
        [InlineData(2, false)]
        public void ADeckWithASquadWithoutALeaderIsNoticedOnlyWithItsThreeSquads(int squads, bool noticed)
        {
            var set = new BattleDeckSetDto { deck_list = Enumerable.Range(0, squads).Select(i => i == 0 ? Squad(Card(1, 1001), null, null, null, null) : Squad(null, null, null, null, null)).ToList() };
            Assert.Equal(noticed, set.ContainsLeaderUnsetSquad);
        }

        // Into an empty place goes no card the deck already holds; a place with a card swaps with it.
        [Theory]
        [InlineData(false, 1, true)]
        [InlineData(true, 1, false)]
        [InlineData(false, 7, false)]
        public void AnEmptyPlaceRefusesACardTheDeckAlreadyHolds(bool placeHeld, int picked, bool refused)
        {
            var set = new BattleDeckSetDto { deck_list = new List<BattleDeckDto> { Squad(Card(1, 1001), Card(2, 2001), null, null, null), Squad(null, null, null, null, null), Squad(null, null, null, null, null) } };
            var controller = new UnityEngine.GameObject("squad").AddComponent<BattleDeckController>();
            Assert.Equal(refused, controller.IsDisableBeforeEmpty(set, placeHeld ? set.deck_list[0].card_list[1] : null, Card(picked, 1000 + picked)));
        }

        // The team mark: a quest deck counts by its category and number, the favourite deck by the use flag.
        [Theory]
        [InlineData("quest", 2, true)]
        [InlineData("quest", 1, false)]
        [InlineData("favorite", 1, true)]
        public void ACardIsMarkedInTheDeckShownByItsDecks(string category, int number, bool marked)
        {
            var card = Card(1, 1001);
            card.deck_list = new List<CardDeckDto> { new CardDeckDto { deck_number = "2", deck_category = "quest", main_sub = "main" } };
            card.use_flag = true;
            card.DisplayDeckCategory = category;
            card.DisplayDeckNumber = number;
            Assert.Equal(marked, card.InDeck);
        }
    }
}
