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

        // The tree's lines from the scene's root to the next root.
        static string Scene(string tree, string root)
        {
            var lines = tree.Split('\n');
            int from = System.Array.LastIndexOf(lines, root);
            Assert.True(from >= 0, tree);
            return string.Join("\n", lines.Skip(from).TakeWhile((l, i) => i == 0 || l.StartsWith(" ")));
        }

        [Fact]
        public void AQuestDeckFilledByTheAutoButtonIsSavedAndShownOnTheNextVisit()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("QuestDeckEditButton"));
            var deck = Scene(player.Run("tap AutoDeckEditButton", "wait 3", "tree"), "QuestDeckEdit");
            foreach (var chara in new[] { 1, 2, 3, 71, 72 }) Assert.Contains("nameLabel \"キャラクター" + chara + "\"", deck);
            Assert.Contains("\"deck_category\":\"quest\",\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[1,2,3,4,5]", Decks(player));

            // Back to the deck menu and in again: the deck comes from the server.
            player.Run("tap backButton", "wait 5");
            deck = Scene(player.Run(new[] { "tap QuestDeckEditButton", "wait 5", "tree" }), "QuestDeckEdit");
            Assert.Equal(5, deck.Split('\n').Count(l => l.Contains("nameLabel \"キャラクター")));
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

            tree = player.Run("tap OK", "wait 1", "type ifDeckName はやて", "tap pbYes", "wait 2", "tree");
            Assert.Contains("DeckNameInput \"はやて\"", Scene(tree, "QuestDeckEdit"));
            Assert.Contains("\"deck_name\":\"はやて\"", Decks(player));
            player.Run("tap backButton", "wait 5");
            Assert.Contains("DeckNameInput \"はやて\"", player.Run("tap QuestDeckEditButton", "wait 5", "tree"));
        }

        [Fact]
        public void AFullDeckBecomesTheDefaultAndADeckWithAnEmptySlotIsRefused()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            player.Run(To("QuestDeckEditButton"));
            // The second tab: its off label is the first one shown.
            var tree = player.Run("tap Text0", "wait 1", "tap SetMainDeckButton", "wait 1", "tree");
            Assert.Contains("routine_deck_set_main_alert", tree);
            Assert.Contains("\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"デッキ1\",\"members\":[0,0,0,0,0],\"default\":true", Decks(player));

            player.Run("tap OK", "wait 1", "tap AutoDeckEditButton", "wait 3", "tap SetMainDeckButton", "wait 2");
            Assert.Contains("\"deck_category\":\"quest\",\"deck_number\":2,\"main_sub\":\"main\",\"deck_name\":\"デッキ2\",\"members\":[1,2,3,4,5],\"default\":true", Decks(player));
            player.Run("tap backButton", "wait 5");
            var deck = Scene(player.Run("tap QuestDeckEditButton", "wait 5", "tree"), "QuestDeckEdit");
            // The default deck's tab is the one on, and its deck is the one shown, marked main.
            var tabs = deck.Split('\n').Where(l => l.Contains("TabObject(Clone)")).ToList();
            Assert.Equal(new[] { false, true, false, false, false }, tabs.Select(l => l.Contains("[Toggle on]")));
            Assert.Contains("DeckNameInput \"デッキ2\"", deck);
            Assert.Contains("    MainDeck", deck);
        }
    }
}
