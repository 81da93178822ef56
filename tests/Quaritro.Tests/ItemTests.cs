// The item list, the present box and its history, and campaign codes through the Player and the server stand-in (Home → Menu → Item,
// Home → ReceiveBox, the app opened through its URL scheme), and the present box's receive rules through the server's own answers.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class ItemTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public ItemTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        [Fact]
        public void ARecoveryItemUsedFromTheItemListRecoversLpAndItsCountFalls()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000,\"331\":2,\"800\":2,\"321\":4,\"341\":1},\"lp\":3");
            var list = Scene(player.Run("tap MenuButton", "wait 8", "tap ItemButton", "wait 8", "tree"), "ItemList");
            Assert.Contains("nameText \"LP回復薬\"", list);
            Assert.Contains("amountText \"2\"", Block(list, "nameText \"LP回復薬\"", true));

            // The recovery dialog lists the LP items, strongest first; its row's use button opens the confirm dialog.
            var tree = player.Run("tap 使う", "wait 3", "tree");
            Assert.Contains("nameText \"LP回復薬を1個使う\"", tree);
            tree = player.Run("tap pbUse", "wait 3", "tree");
            Assert.Contains("descriptionLabel \"LP回復薬を1個使ってLPを100%回復しますか？\"", tree);
            tree = player.Run("tap ok", "wait 5", "tree");
            Assert.Contains("messageText \"LPを回復しました。\"", tree);
            Assert.Contains("amountText \"1\"", Block(Scene(tree, "ItemList"), "nameText \"LP回復薬\"", true));
            var state = State(_server, player);
            Assert.Equal(1, Item(state, 331));
            Assert.Equal(13, (int)state["lp"]);

            // With LP full the cell's own check refuses the next use.
            tree = player.Run("tap OK", "wait 2", "tap 使う", "wait 3", "tree");
            Assert.Contains("messageText \"LPは満タンです。\"", tree);
            Assert.Equal(1, Item(State(_server, player), 331));

            // The others tab: the medal leads to the shop; the invitation's link goes through the URL scheme to the gacha.
            list = Scene(player.Run("tap OK", "wait 2", "tap tabs2/tabButton", "wait 3", "tree"), "ItemList");
            Assert.Contains("buttonText \"ショップへ\"", Block(list, "nameText \"交換メダル\"", true));
            Assert.Contains("buttonText \"ガチャを見る\"", Block(list, "nameText \"ガチャ招待状\"", true));
            Assert.DoesNotContain("LP回復薬", list);
            Assert.True(HasRoot(player.Run("tap ガチャを見る", "wait 10", "tree"), "GachaTop"));
        }

        [Fact]
        public void PresentsReceivedOneAndAllShowInTheHistoryAndTheItemList()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000},\"card_limit\":4,\"presents\":["
                + "{\"give_type\":1,\"give_id\":332,\"count\":2},{\"give_type\":2,\"give_id\":4003},{\"give_type\":2,\"give_id\":4004},{\"give_type\":1,\"give_id\":2,\"count\":50}]");
            Assert.Contains("ReceivableCountLabel \"4\"", player.Tree());
            var box = Scene(player.Run("tap ReceiveBoxButton", "wait 8", "tree"), "PresentList");
            Assert.Equal(4, Count(box, "ReceiveButton [Button]") - 1);

            // One: the first present's own button.
            var tree = player.Run("tap 0/ReceiveButton", "wait 3", "tree");
            Assert.Contains("ItemNameText \"BP回復ドリンク(大)\"", Block(tree, "ReceiveOnePopup(Clone)"));
            box = Scene(player.Run("tap ReceiveOnePopup(Clone)/CloseButton", "wait 3", "tree"), "PresentList");
            Assert.DoesNotContain("BP回復ドリンク(大)", box);

            // All: the card box (3 of 4) takes one card; the other card stays in the box.
            tree = player.Run("tap ReceiveButton", "wait 3", "tree");
            var received = Block(tree, "ReceiveAllPopup(Clone)");
            Assert.Contains("ItemNameText \"図書室の窓辺\"", received);
            Assert.Contains("ItemNameText \"ジェム\"", received);
            box = Scene(player.Run("tap ReceiveAllPopup(Clone)/CloseButton", "wait 3", "tree"), "PresentList");
            Assert.Contains("ItemNameText \"いつもの帰り道キャラクター4\"", box);
            Assert.DoesNotContain("ジェム", box);

            // The last card: the card box is full, the code's own notice, nothing sent.
            tree = player.Run("tap 0/ReceiveButton", "wait 3", "tree");
            Assert.Contains("messageText \"カードの所持数が上限に達しているため、受け取れません。\"", tree);
            var state = State(_server, player);
            Assert.Equal(2, Item(state, 332));
            Assert.Equal(3050, Item(state, 2));
            Assert.Equal(new[] { 1001, 2001, 3001, 4003 }, state["cards"].AsArray().Select(c => (int)c["m_card_id"]).ToArray());
            Assert.Equal(1, (int)state["stock"]["receivable"]);

            var history = Scene(player.Run("tap OK", "wait 2", "tap HistoryButton", "wait 8", "tree"), "PresentHistory");
            Assert.Contains("ItemNameText \"BP回復ドリンク(大)\"", history);
            Assert.Contains("ItemNameText \"図書室の窓辺キャラクター4\"", history);
            Assert.Contains("ItemNameText \"ジェム\"", history);
            Assert.DoesNotContain("いつもの帰り道", history);

            // Home counts the one left; the card list holds the card received (character 4's), the item list the drinks.
            tree = player.Run("tap backButton", "wait 10", "tree");
            Assert.Contains("ReceivableCountLabel \"1\"", tree);
            var cards = Scene(player.Run("tap CardButton", "wait 6", "tap CardListButton", "wait 8", "tree"), "CardList");
            Assert.Equal(1, Count(cards, "nameLabel \"キャラクター4\""));
            var list = Scene(player.Run("tap backButton", "wait 6", "tap backButton", "wait 10", "tap MenuButton", "wait 8", "tap ItemButton", "wait 8", "tree"), "ItemList");
            Assert.Contains("amountText \"2\"", Block(list, "nameText \"BP回復ドリンク(大)\"", true));
        }

        [Fact]
        public void ACampaignCodeFillsThePresentBoxAndAWrongOneIsRefused()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001]");
            // The app opened through its URL scheme with a code: the title screen hands it to the server.
            player.Env["URL_SCHEME_CODES"] = "SPRING2026";
            player.Restart();
            var tree = player.Run("wait 20", "tap tapScreenCollider", "wait 12", "tree");
            Assert.Contains("ReceivableCountLabel \"2\"", tree);
            var state = State(_server, player);
            Assert.Equal(2, (int)state["stock"]["receivable"]);
            var box = Scene(player.Run("tap ReceiveBoxButton", "wait 8", "tree"), "PresentList");
            Assert.Contains("ItemNameText \"ジェム\"", box);
            Assert.Contains("ItemDescriptionText \"キャンペーンコード SPRING2026\"", box);

            // A wrong code: the call is refused with the client's own error alert, and nothing is given.
            player.Env["URL_SCHEME_CODES"] = "NOSUCHCODE";
            player.Restart();
            tree = player.Run("wait 20", "tree");
            Assert.Contains("messageText \"通信に失敗しました。通信環境の良い場所で再度お試しください。\"", tree);
            state = State(_server, player);
            Assert.Equal(2, (int)state["stock"]["receivable"]);
            Assert.Equal(new[] { "SPRING2026" }, state["stock"]["codes"].AsArray().Select(c => (string)c).ToArray());
        }

        // stock/receive as the client sends it: the stock numbers as a JSON array.
        JsonObject Receive(string uid, params int[] numbers)
        {
            using var http = new HttpClient();
            var form = new Dictionary<string, string> { ["uid"] = uid, ["stock_number_list"] = "[" + string.Join(",", numbers) + "]" };
            return (JsonObject)JsonNode.Parse(http.PostAsync(_server.Endpoint + "stock/receive", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        }

        // A new player with three cards, a box of 4 and the presents: 1 an item, 2 and 3 a card each.
        string PlayerWithPresents()
        {
            using var http = new HttpClient();
            var uid = (string)JsonNode.Parse(http.PostAsync(_server.Endpoint + "player/create", new FormUrlEncodedContent(new Dictionary<string, string>())).Result.Content.ReadAsStringAsync().Result)["data"]["uid"];
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"tutorial_step\":0,\"cards\":[1001,2001,3001],\"card_limit\":4,\"presents\":["
                + "{\"give_type\":1,\"give_id\":332,\"count\":3},{\"give_type\":2,\"give_id\":4003},{\"give_type\":2,\"give_id\":4004}]}");
            return uid;
        }

        [Theory]
        [InlineData(new[] { 1, 2 }, new[] { 1, 2 }, true)]        // an item and a card that fits
        [InlineData(new[] { 2, 3 }, new[] { 2 }, false)]          // the second card over the box's limit stays in the box
        [InlineData(new[] { 1, 9 }, new[] { 1 }, false)]          // a number not in the box
        [InlineData(new int[0], new int[0], false)]               // nothing asked for
        public void ThePresentBoxGivesWhatFitsAndSaysWhenSomeStay(int[] asked, int[] given, bool all)
        {
            var uid = PlayerWithPresents();
            var data = Receive(uid, asked)["data"];
            Assert.Equal(given, data["received_list"].AsArray().Select(s => (int)s["stock_number"]).ToArray());
            Assert.Equal(all, (bool)data["is_received"]);
            // A present received once is not given again.
            if (given.Length > 0) Assert.False((bool)Receive(uid, given)["data"]["is_received"]);
        }

        [Fact]
        public void AnActivationItemOpensALockedStageAndTooFewAreRefused()
        {
            // Area 2's second stage (quest 202) opens with two keys (342); one held first.
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000,\"342\":1}");
            var popup = player.Run("tap QuestButton", "wait 15", "tap 1/AreaButton", "wait 15", "tap 灯台の上", "wait 5", "tap inactiveQuestButton", "wait 3", "tree");
            Assert.Contains("conditionText \"「灯台の鍵」を2個使うと開きます\"", popup);
            // The client checks nothing first (one held, one short after); the server refuses, and the code's default alert for its
            // error goes back to the title.
            var confirm = player.Run("tap 鍵を使う", "wait 3", "tree");
            Assert.Contains("beforeItem \"1個\"", confirm);
            Assert.Contains("afterItem \"-1個\"", confirm);
            Assert.Contains("messageText \"通信に失敗しました。通信環境の良い場所で再度お試しください。\"", Block(player.Run("tap buttonYes", "wait 10", "tree"), "TitleAndMessageAlertPopup(Clone)"));
            Assert.True(HasRoot(player.Run("tap OK", "wait 20", "tree"), "Top"));
            Assert.Equal(1, Item(State(_server, player), 342));

            // With three the stage opens: two taken, the start button shown; the stage stays open when the area is read again.
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"items\":{\"342\":3}}");
            player.Run("tap tapScreenCollider", "wait 15", "tap QuestButton", "wait 15", "tap 1/AreaButton", "wait 15", "tap 灯台の上", "wait 5",
                "tap inactiveQuestButton", "wait 3", "tap 鍵を使う", "wait 3");
            var stage = Scene(player.Run("tap buttonYes", "wait 10", "tree"), "QuestStageSelect");
            Assert.True(Shows(stage, "QuestButton"));
            Assert.False(Shows(stage, "inactiveQuestButton"));
            Assert.Equal(1, Item(State(_server, player), 342));
            stage = Scene(player.Run("tap backButton", "wait 15", "tap 1/AreaButton", "wait 15", "tap 灯台の上", "wait 5", "tree"), "QuestStageSelect");
            Assert.True(Shows(stage, "QuestButton"));
        }
    }
}
