// The shop (Home → Gem) through the Player and the server stand-in: a gem purchase asks the birthday first and ends unpaid,
// medals and exchange tickets exchange for a card and items (too few refused), and the gem use and charge histories list.
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Quaritro.Tests
{
    public class ShopTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public ShopTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // Into the shop, the birthday the popup offers (1990-01-01) registered.
        static readonly string[] ToShop = { "tap GemButton", "wait 10", "tap ok", "wait 2", "tap はい", "wait 5" };

        static string Message(string tree) { return HomeSetup.Block(tree, "TitleAndMessageAlertPopup(Clone)"); }

        [Fact]
        public void AGemPurchaseAsksTheBirthdayFirstAndEndsUnpaidWithNoGemsAdded()
        {
            using var player = HomeSetup.AtHome(_server, "\"items\":{\"2\":300}");
            Assert.True(HomeSetup.Shows(player.Run("tap GemButton", "wait 10", "tree"), "shopBirthdayInputPopup(Clone)"));
            // Closed without a birthday: back to Home.
            Assert.True(HomeSetup.HasRoot(player.Run("tap close", "wait 10", "tree"), "Home"));

            var tree = player.Run("tap GemButton", "wait 10", "tap ok", "wait 2", "tree");
            Assert.Contains("1990年1月1日", Message(tree));
            player.Run("tap はい", "wait 5");
            Assert.Equal("1990-01-01", (string)HomeSetup.State(_server, player)["shop"]["birthday"]);

            tree = player.Run("tap 0/buyButton", "wait 5", "tree");
            Assert.Contains("priceText \"￥120\"", tree);
            Assert.Contains("messageText \"この端末では購入できません。決済は完了していません。\"", Message(tree));
            var state = HomeSetup.State(_server, player);
            Assert.Equal(1, (int)state["shop"]["purchases_started"]);
            Assert.Equal(0, HomeSetup.Item(state, 350));   // no paid gems
            Assert.Equal(300, HomeSetup.Item(state, 2));
            Assert.Contains("purchaseGemLabel0 \"0\"", player.Run("tap OK", "wait 1", "tree"));
        }

        [Fact]
        public void MedalsAndTicketsExchangeForACardAndItemsAndTooFewAreRefused()
        {
            // The medals are the item list's exchange medals (321) alone: the shop counts every medal-type item, and the exchange spends them.
            using var player = HomeSetup.AtHome(_server, "\"items\":{\"321\":400,\"353\":5}");
            player.Run(ToShop);
            var popup = HomeSetup.Block(player.Run("tap メダル交換", "wait 15", "tap 0/exchangeButton", "wait 3", "tree"), "pfBuyItemsPopup(Clone)");
            Assert.Contains("lbItemName \"【交換所の看板娘】キャラクター 3\"", popup);
            Assert.Contains("lbMedalAfter \"100\"", popup);
            Assert.Contains("交換しました。カード一覧で確認できます。", Message(player.Run("tap pfBuyItemsPopup(Clone)/pbSubmit", "wait 5", "tree")));
            // 100 medals left: the stone for 200 is refused by the client's own check.
            Assert.Contains("メダルが足りません。", Message(player.Run("tap 閉じる", "wait 5", "tap tabs1/tabButton", "wait 5", "tap 1/exchangeButton", "wait 2", "tree")));
            var state = HomeSetup.State(_server, player);
            Assert.Equal(100, HomeSetup.Item(state, 321));
            Assert.Contains(state["cards"].AsArray(), c => (int)c["m_card_id"] == 9351);

            // The item exchange's popup: 3 of 5 tickets for two stones; the card for 10 is refused.
            var list = HomeSetup.Block(player.Run("tap OK", "wait 1", "tap アイテム交換", "wait 10", "tap bannerButton", "wait 10", "tree"), "ShopExchangeItemPopup(Clone)");
            Assert.Contains("countText \"5\"", list);
            player.Run("tap 0/exchangeButton", "wait 3", "tap exchangePopup(Clone)/pbSubmit", "wait 5", "tap 閉じる", "wait 5");
            Assert.Contains("交換チケットが足りません。", Message(player.Run("tap 1/exchangeButton", "wait 2", "tree")));
            state = HomeSetup.State(_server, player);
            Assert.Equal(2, HomeSetup.Item(state, 353));
            Assert.Equal(2, HomeSetup.Item(state, 301));
            Assert.Equal("{\"11\":1,\"21\":1}", state["shop"]["exchanged"].ToJsonString());
        }

        [Fact]
        public void TheGemUseAndChargeHistoriesList()
        {
            using var player = HomeSetup.AtHome(_server, "\"items\":{\"2\":300}");
            player.Run(ToShop);
            // Each tab with one tap, the one before switched off, and back to the first.
            foreach (var tab in new[] { "限定", "ジェム交換", "メダル交換", "アイテム交換", "イベント交換", "ジェム購入" })
            {
                var tabs = HomeSetup.Block(player.Run("tap " + tab, "wait 10", "tree"), "shopListTabController");
                Assert.Equal(1, tabs.Split('\n').Count(l => l.Contains("[Toggle on]")));
                Assert.Contains("[Toggle on]", HomeSetup.Block(tabs, "Text0 \"" + tab + "\"", true));
            }
            // Nothing was ever paid: the charge history is empty.
            var charges = HomeSetup.Block(player.Run("tap pbBuyHistory", "wait 3", "tree"), "pfPopup(Clone)");
            Assert.True(HomeSetup.Shows(charges, "pnListIsEmpty"), charges);
            Assert.DoesNotContain("buyDateText", charges);

            player.Run("tap closeButton", "wait 2", "tap ジェム交換", "wait 8", "tap 0/exchangeButton", "wait 3", "tap exchangePopup(Clone)/pbPlus", "wait 1",
                "tap exchangePopup(Clone)/pbSubmit", "wait 5", "tap 閉じる", "wait 3");
            var state = HomeSetup.State(_server, player);
            Assert.Equal(240, HomeSetup.Item(state, 2));
            Assert.Equal(2, HomeSetup.Item(state, 301));

            var history = HomeSetup.Block(player.Run("tap historyButton", "wait 3", "tree"), "historyPopup(Clone)");
            Assert.Contains("exchangeTypeText \"蒼き月の珠【小】\"", history);
            Assert.Contains("payedGemCountText \"0個\"", history);
            Assert.Contains("freeGemCountText \"60個\"", history);
        }
    }
}
