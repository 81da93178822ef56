// The gacha screens (GachaTop, GachaPlay, GachaResult) through the Player and the server stand-in: gem and ticket draws from Home,
// the shortage alert, the full card box's offer, and the tutorial's first draw going on.
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Quaritro.Tests
{
    public class GachaTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public GachaTests(GameServerFixture server)
        {
            _server = server;
            // xUnit makes a new instance for each test while the server is shared by the class, so
            // every test resets the mode first.
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // The character names of the cards held past the first `before` (the drawn ones), as a card's name label shows them
        // (the server's cards are of the character their id's thousands name: 1001 of 1, 4001-4004 of 4).
        static string[] DrawnNames(JsonObject state, int before)
        {
            // The id's thousands are taken by integer division: m_card_id 4003 gives 4003 / 1000 =
            // 4, so "キャラクター4".
            return state["cards"].AsArray().Skip(before).Select(c => "キャラクター" + ((int)c["m_card_id"] / 1000)).ToArray();
        }

        // GachaPlay's reveal: a tap starts it (the start and get view clips go on to the first card), then a tap a drawn card; the last goes on to GachaResult.
        static string Reveal(PlayerProcess player, int cards)
        {
            // For one card this sends wait 15, tap, wait 4, then tap, wait 3 once, then wait 6:
            // eight commands.
            var taps = new[] { "wait 15", "tap screenCollider", "wait 4" }
                .Concat(Enumerable.Repeat(new[] { "tap screenCollider", "wait 3" }, cards).SelectMany(t => t)).Concat(new[] { "wait 6" });
            return player.Run(taps.ToArray());
        }

        [Fact]
        public void GemDrawListsTheDrawnCardAndTheGemsFallOnGachaTopAndTheServer()
        {
            // 3000 gems against the 50 shown as the cost. The three held cards put the drawn one
            // at index 3.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000},\"card_limit\":100");
            var tree = player.Run("tap GachaButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "GachaTop"), tree);
            Assert.Contains("GemFree \"3,000\"", tree);
            Assert.Contains("CostItemCount \"50\"", tree);
            Assert.Contains("DropCount \"10\"", tree);

            tree = player.Run("tap OneButton", "wait 2", "tree");
            Assert.Contains("BeforeItem \"3000個\"", tree);
            Assert.Contains("AfterItem \"2950個\"", tree);
            // Counted before the confirm tap, so Calls sees only what the draw sent.
            int from = _server.Log().Length;
            player.Run("tap ItemConfirmPopup(Clone)/YesButton");
            var output = Reveal(player, 1);
            tree = player.Tree();
            Assert.Contains("gacha/play", _server.Calls(from));
            Assert.True(HomeSetup.HasRoot(tree, "GachaResult"), output + tree);
            var state = HomeSetup.State(_server, player);
            // 3 held + 1 drawn.
            Assert.Equal(4, state["cards"].AsArray().Count);
            Assert.Equal(2950, HomeSetup.Item(state, 2));
            Assert.Equal(1, HomeSetup.Count(tree, "Card(Clone)"));
            Assert.Contains("nameLabel \"" + DrawnNames(state, 3)[0] + "\"", tree);

            // Draw again offers the next draw at the new balance; END goes back to GachaTop, which shows it.
            tree = player.Run("tap GachaButtonSingle", "wait 2", "tree");
            // 2950 - 50 = 2900. Cancelling draws nothing, so GachaTop still shows 2,950.
            Assert.Contains("AfterItem \"2900個\"", tree);
            tree = player.Run("tap ItemConfirmPopup(Clone)/CancelButton", "wait 1", "tap EndButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "GachaTop"), tree);
            Assert.Contains("GemFree \"2,950\"", tree);
        }

        [Fact]
        public void TicketDrawListsTheDrawnCardsAndTheTicketsFall()
        {
            // Item 100 is the ticket count. The gems stay 3000 after the draw.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"2\":3000,\"100\":2},\"card_limit\":100");
            var tree = player.Run("tap GachaButton", "wait 15", "tap TicketButton/GachaButton", "wait 2", "tree");
            Assert.Contains("beforeItemCountLabel \"2\"", tree);
            Assert.Contains("afterItemCountLabel \"1\"", tree);
            Assert.Contains("useButton [Button]", tree);
            player.Run("tap useButton");
            var output = Reveal(player, 1);
            tree = player.Tree();
            Assert.True(HomeSetup.HasRoot(tree, "GachaResult"), output + tree);
            var state = HomeSetup.State(_server, player);
            Assert.Equal(1, HomeSetup.Item(state, 100));
            Assert.Equal(3000, HomeSetup.Item(state, 2));
            Assert.Equal(1, HomeSetup.Count(tree, "Card(Clone)"));
            Assert.Contains("nameLabel \"" + DrawnNames(state, 2)[0] + "\"", tree);

            tree = player.Run("tap EndButton", "wait 15", "tap TicketButton/GachaButton", "wait 2", "tree");
            Assert.Contains("beforeItemCountLabel \"1\"", tree);
            Assert.Contains("afterItemCountLabel \"0\"", tree);
        }

        [Fact]
        public void TooFewGemsEndInTheShortageAlertWithoutADraw()
        {
            // 30 gems is under the 50 a draw costs.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"2\":30},\"card_limit\":100");
            int from = _server.Log().Length;
            var tree = player.Run("tap GachaButton", "wait 15", "tap OneButton", "wait 2", "tree");
            Assert.Contains("ジェムが足りません。ショップへ移動しますか？", tree);
            Assert.False(HomeSetup.Shows(tree, "ItemConfirmPopup(Clone)"), tree);
            Assert.DoesNotContain("gacha/play", _server.Calls(from));
            Assert.Equal(30, HomeSetup.Item(HomeSetup.State(_server, player), 2));
            // Declining the shop stays on GachaTop; its back button returns Home.
            tree = player.Run("tap いいえ", "wait 1", "tap backButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
        }

        [Fact]
        public void GemsSpentElsewhereAreRefusedByTheServerInTheCodesAlert()
        {
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"2\":3000},\"card_limit\":100");
            player.Run("tap GachaButton", "wait 15", "tap OneButton", "wait 2");
            // The popup already shows 3000 to 2950. The balance changes under it, so the confirm
            // carries a cost the server no longer matches.
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"items\":{\"2\":10}}");
            var tree = player.Run("tap ItemConfirmPopup(Clone)/YesButton", "wait 15", "tree");
            // AppErrorCode.CostInfoNotMatchedError
            Assert.Contains("消費する内容が変わりました。もう一度お試しください。", tree);
            // Refused outright: no card added and the 10 gems kept.
            Assert.Equal(2, HomeSetup.State(_server, player)["cards"].AsArray().Count);
            Assert.Equal(10, HomeSetup.Item(HomeSetup.State(_server, player), 2));
        }

        [Fact]
        public void ATicketDrawWithNoTicketIsRefusedInItsPopup()
        {
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"2\":3000},\"card_limit\":100");
            int from = _server.Log().Length;
            // With no item 100 the use button is disabled, so its tap sends nothing and GachaTop
            // stays.
            var tree = player.Run("tap GachaButton", "wait 15", "tap TicketButton/GachaButton", "wait 2", "tap useButton", "wait 5", "tree");
            Assert.Contains("useButton [Button disabled]", tree);
            Assert.Contains("afterItemCountLabel \"0\"", tree);
            Assert.True(HomeSetup.HasRoot(tree, "GachaTop"), tree);
            Assert.DoesNotContain("gacha/play", _server.Calls(from));
        }

        // The result screen's draw again weighs the balance the draw left: short, it greys and alerts instead of confirming.
        [Fact]
        public void TheResultsDrawAgainAlertsWhenTheGemsLeftAreShort()
        {
            // 60 - 50 leaves 10 after the first draw, short of a second.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"2\":60},\"card_limit\":100");
            player.Run("tap GachaButton", "wait 15", "tap OneButton", "wait 2", "tap ItemConfirmPopup(Clone)/YesButton");
            Reveal(player, 1);
            int from = _server.Log().Length;
            var tree = player.Run("tap GachaButtonSingle", "wait 2", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "GachaResult"), tree);
            Assert.Contains("ジェムが足りません。ショップへ移動しますか？", tree);
            Assert.False(HomeSetup.Shows(tree, "ItemConfirmPopup(Clone)"), tree);
            Assert.DoesNotContain("gacha/play", _server.Calls(from));
        }

        [Fact]
        public void AFullBoxOffersTheDiscardPopupAfterTheDraw()
        {
            // A limit of 3 with 3 held: the draw makes 4, over the limit, as the alert reads.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000},\"card_limit\":3");
            player.Run("tap GachaButton", "wait 15", "tap OneButton", "wait 2", "tap ItemConfirmPopup(Clone)/YesButton");
            var output = Reveal(player, 1);
            var tree = player.Tree();
            Assert.True(HomeSetup.HasRoot(tree, "GachaResult"), output + tree);
            Assert.Contains("カードの所持数が上限(3枚)を超えています(4枚)", tree);
            tree = player.Run("tap 閉じる", "wait 1", "tap pbDiscard", "wait 3", "tree");
            Assert.True(HomeSetup.Shows(tree, "pfDiscardPopup(Clone)"), tree);
            // Only the popup's part of the tree, so the result screen's own name label can't
            // satisfy the check.
            var popup = tree.Substring(tree.IndexOf("pfDiscardPopup(Clone)"));
            Assert.Contains("nameLabel \"" + DrawnNames(HomeSetup.State(_server, player), 3)[0] + "\"", popup);

            // The drawn card chosen and converted: card/discard takes it off the box and the popups close.
            tree = player.Run("tap pfDiscardPopup(Clone)/vu4CardSelector/recycleGridScroll/Content/0", "wait 1", "tap pfDiscardPopup(Clone)/pbYes", "wait 3", "tree");
            // The medal label groups thousands with a comma (1200 shows "1,200"), so the invariant
            // culture keeps the match independent of the machine.
            Assert.Contains("lbMedal \"" + HomeSetup.Item(HomeSetup.State(_server, player), 201).ToString("#,0", System.Globalization.CultureInfo.InvariantCulture) + "\"", tree);
            var output2 = player.Run("tap pfCardDiscardResultPopup(Clone)/pbOK", "wait 3");
            tree = player.Tree();
            // Closing the conversion result must not throw in the Player.
            Assert.DoesNotContain("Exception", output2);
            Assert.False(HomeSetup.Shows(tree, "pfDiscardPopup(Clone)"), tree);
            // Back to the 3 held before the draw.
            Assert.Equal(3, HomeSetup.State(_server, player)["cards"].AsArray().Count);
        }

        [Fact]
        public void TheTutorialsFirstDrawGoesOnThroughItsResultToStorySelect()
        {
            // A new player goes through the terms and registration itself, which is what reaches
            // the tutorial draw.
            using var player = new PlayerProcess(_server);
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14", "tap はじめから", "wait 3",
                "type userNameInput たろう", "tap executeButton", "wait 1", "tap confirmPopup(Clone)/okButton");
            // The tutorial's draw reveals four cards.
            var output = Reveal(player, 4);
            var tree = player.Tree();
            Assert.True(HomeSetup.HasRoot(tree, "GachaResult"), output + tree);
            Assert.Equal(4, HomeSetup.Count(tree, "Card(Clone)"));
            // Skip 0: a new player holds only the drawn cards.
            foreach (var name in DrawnNames(HomeSetup.State(_server, player), 0)) Assert.Contains("nameLabel \"" + name + "\"", tree);
            tree = player.Run("tap EndButton", "wait 15", "tap OK", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StorySelect"), tree);
        }
    }
}
