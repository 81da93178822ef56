// The milk hall (Home → MilkHall) through the Player and the server stand-in: choosing the members and starting an outing,
// a talk on the map and the talk list, recovering the outing count, finishing an outing early; and the header's time and count checks it rests on.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Quaritro.MilkHall;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    public class MilkHallTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public MilkHallTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // Five characters' cards: the member cells' 1, 2, 3, 4 and 71 (the picker offers 4001 and 4002 for the fourth).
        const string Cards = "\"cards\":[1001,2001,3001,4001,7001,4002]";

        static readonly string[] ToHall = { "tap MilkHallButton", "wait 20" };

        static readonly string[] Start = { "tap callButton", "wait 5", "tap autoSettleButton", "wait 5", "tap decideButton", "wait 2", "tap はい", "wait 20" };

        JsonObject Hall(PlayerProcess player) { return (JsonObject)HomeSetup.State(_server, player)["hakoniwa"]; }

        static string Header(string tree) { return HomeSetup.Block(tree, "header"); }

        [Fact]
        public void MembersPickedAndSavedGoOutAndTheHeaderShowsTheOuting()
        {
            using var player = HomeSetup.AtHome(_server, Cards);
            Assert.Contains("callCountText \"3/3\"", Header(player.Run(ToHall.Append("tree").ToArray())));
            // No full group yet: the code's own notice.
            Assert.Contains("メンバーが揃っていません。", player.Run("tap callButton", "wait 5", "tap notReadyButton", "wait 1", "tree"));
            player.Run("tap OK", "wait 1", "tap autoSettleButton", "wait 5");
            // The fourth character's other card, through the picker: saved in the hakoniwa deck.
            var picker = player.Run("tap cells3/cardThumb/longTapButton", "wait 3", "tree");
            Assert.Equal(2, HomeSetup.Block(picker, "recycleGridScroll").Split('\n').Count(l => l.Contains("nameLabel \"キャラクター4\"")));
            player.Run("tap Content/1/longTapButton", "wait 3");
            Assert.Contains("\"deck_category\":\"hakoniwa\",\"deck_number\":1,\"main_sub\":\"main\",\"deck_name\":\"\",\"members\":[1,2,3,6,5]",
                HomeSetup.State(_server, player).ToJsonString());

            var header = Header(player.Run(Start.Skip(4).Append("tree").ToArray()));
            Assert.True(HomeSetup.Shows(header, "shortenTimeButton [Button]") && !header.Contains("\n    callButton [Button]"), header);
            Assert.Matches("restTimeText \"59:[0-5][0-9]\"", header);
            var hall = Hall(player);
            Assert.Equal(2, (int)hall["rest_count"]);
            Assert.True((bool)hall["playing"]);
        }

        [Fact]
        public void APairsTalkOpensOnTheMapAndOnceFinishedCountsAsReadInTheTalkList()
        {
            using var player = HomeSetup.AtHome(_server, Cards);
            var list = HomeSetup.Block(player.Run(ToHall.Concat(new[] { "tap talkListButtonTop", "wait 3", "tree" }).ToArray()), "talkListPopup(Clone)");
            Assert.Contains("charaNameText \"キャラクター1\"", list);
            Assert.Contains("allCountText \"0/4\"", list);
            Assert.Contains("nameText \"ひとりの午後\"", list);
            Assert.Contains("nameText \"ふたりの約束\"", list);
            player.Run("tap closeButton", "wait 2");

            // Out with characters 1 and 2 among the members: their pair's talk at the first talk position, a tap a line.
            player.Run(Start);
            var balloons = HomeSetup.Block(player.Run("tap mapUIList0/button", "wait 3", "tree"), "balloonContainer");
            Assert.Contains("text \"今日はどこに行こうか？\"", balloons);
            balloons = HomeSetup.Block(player.Run("tap talkTapBlocker", "wait 2", "tree"), "balloonContainer");
            Assert.Contains("text \"ミルクホールでひと休みしよう。\"", balloons);
            player.Run("tap talkTapBlocker", "wait 5");
            Assert.Equal("[3]", Hall(player)["read"].ToJsonString());

            list = HomeSetup.Block(player.Run("tap talkListButtonTop", "wait 3", "tree"), "talkListPopup(Clone)");
            Assert.Contains("allCountText \"1/4\"", list);
            Assert.Contains("charaCountText \"1/2\"", list);
        }

        [Fact]
        public void TheCountIsRecoveredWithAnItemAndRefusedWithoutTheItemOrWithNothingLeftToRecover()
        {
            using var player = HomeSetup.AtHome(_server, Cards + ",\"items\":{\"2\":3000,\"701\":1},\"hakoniwa\":{\"rest_count\":0}");
            var header = Header(player.Run(ToHall.Append("tree").ToArray()));
            Assert.Contains("callCountText \"0/3\"", header);
            var popup = HomeSetup.Block(player.Run("tap recoverCountButton", "wait 3", "tree"), "recoverCountConfirmPopup(Clone)");
            Assert.Contains("messageText \"おでかけチケットを使っておでかけ回数を1回復しますか？\"", popup);
            Assert.Contains("afterCountText \"0個\"", popup);
            Assert.Contains("callCountText \"1/3\"", Header(player.Run("tap recoverCountConfirmPopup(Clone)/yesButton", "wait 10", "tree")));
            var state = HomeSetup.State(_server, player);
            Assert.Equal(0, HomeSetup.Item(state, 701));
            Assert.Equal(1, (int)state["hakoniwa"]["recoveries"]);

            // Back closes the member panel the recovery opened, then goes Home; in again with no outing left.
            string[] again = { "tap backButton", "wait 2", "tap backButton", "wait 10", "tap MilkHallButton", "wait 20" };
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"hakoniwa\":{\"rest_count\":0}}");
            player.Run(again);
            int from = _server.Log().Length;
            // The ticket spent: the popup's shortage panel.
            popup = HomeSetup.Block(player.Run("tap recoverCountButton", "wait 3", "tree"), "recoverCountConfirmPopup(Clone)");
            Assert.Contains("shortageMessageText \"おでかけチケットが足りません。\"", popup);
            Assert.False(HomeSetup.Shows(popup, "enoughItemGroup"), popup);
            player.Run("tap shortageCloseButton", "wait 2");

            // No recoveries left today (in again from Home): the disabled button's own notice.
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"hakoniwa\":{\"recoveries\":0}}");
            player.Run(again.Skip(2).ToArray());
            Assert.Contains("本日はこれ以上おでかけ回数を回復できません。", player.Run("tap recoverCountButtonDisabled", "wait 2", "tree"));
            Assert.DoesNotContain("hakoniwa/recover_count", _server.Calls(from));
        }

        [Fact]
        public void AnOutingFinishedEarlyForGemsGivesItsRanksReward()
        {
            using var player = HomeSetup.AtHome(_server, Cards);
            player.Run(ToHall.Concat(Start).ToArray());
            var confirm = HomeSetup.Block(player.Run("tap shortenTimeButton", "wait 3", "tap pbUse", "wait 3", "tree"), "confirmItemUsePopup(Clone)");
            Assert.Contains("messageText \"ジェムを20個使っておでかけを終わらせますか？\"", confirm);
            Assert.Contains("afterCountText \"30個\"", confirm);
            var result = HomeSetup.Block(player.Run("tap confirmItemUsePopup(Clone)/yesButton", "wait 20", "tree"), "resultViewPrototype(Clone)");
            var hall = Hall(player);
            Assert.Contains("rankText \"" + (string)hall["rank"] + "\"", result);
            int reward = int.Parse(System.Text.RegularExpressions.Regex.Match(result, "itemNumText \"×(\\d+)\"").Groups[1].Value);
            Assert.False((bool)hall["playing"]);
            // Of the 50 a new player holds, 20 paid, and the rank's reward given.
            Assert.Equal(30 + reward, HomeSetup.Item(HomeSetup.State(_server, player), 2));
            Assert.True(reward > 0);
            Assert.Contains("callCountText \"2/3\"", Header(player.Run("tap screenButton", "wait 20", "tree")));
        }

        [Fact]
        public void TooFewGemsLeaveTheFinishButtonDisabled()
        {
            using var player = HomeSetup.AtHome(_server, Cards + ",\"items\":{\"2\":10}");
            player.Run(ToHall.Concat(Start).ToArray());
            int from = _server.Log().Length;
            var tree = player.Run("tap shortenTimeButton", "wait 3", "tap pbUse", "wait 3", "tree");
            Assert.Contains("pbUse [Button disabled]", HomeSetup.Block(tree, "itemUsePopupPrototype(Clone)"));
            Assert.False(HomeSetup.Shows(tree, "confirmItemUsePopup(Clone)"));
            Assert.DoesNotContain("hakoniwa/finish_force", _server.Calls(from));
        }
    }

    // The header's time and count checks (HeaderController.SetData, HeaderRestTimeGauge), in-process.
    [Collection("Game")]
    public class MilkHallRuleTests
    {
        static readonly DateTime Now = new DateTime(2026, 12, 14, 12, 0, 0);

        // A header as the scene holds it, its blanks filled as the engine fills a scene's.
        static HeaderController NewHeader()
        {
            var add = typeof(GameObject).Assembly.GetType("UnityEngine.Runtime").GetMethod("AddComponent");
            return (HeaderController)add.Invoke(null, new object[] { new GameObject("header"), typeof(HeaderController), 3 });
        }

        static MilkHallTopDto Top(int rest, int recoveries, string start = "", string finish = "", string baseFinish = "")
        {
            return new MilkHallTopDto
            {
                hakoniwa = new MilkHallInfoDto
                {
                    rest_count = rest, max_count = 3, play_start_date = start, finish_date = finish, base_finish_date = baseFinish,
                    hakoniwa_count = new MilkHallCallSupportCost { rest_count = recoveries, max_count = 2 },
                },
            };
        }

        static bool Shown(HeaderController header, string field) { return Game.GetField<Component>(header, field).gameObject.activeSelf; }

        // No outing: the call button while outings are left, then the recovery button while recoveries are left, else its disabled twin.
        [Theory]
        [InlineData(2, 1, "_callButton")]
        [InlineData(0, 1, "_recoverCountButton")]
        [InlineData(0, 0, "_recoverCountButtonDisabled")]
        public void WithoutAnOutingTheCountDecidesTheButton(int rest, int recoveries, string shown)
        {
            var header = NewHeader();
            header.SetData(Top(rest, recoveries), Now, null);
            foreach (var button in new[] { "_callButton", "_recoverCountButton", "_recoverCountButtonDisabled" })
                Assert.Equal(button == shown, Shown(header, button));
            Assert.False(Shown(header, "_shortenTimeButton"));
            Assert.Equal(rest + "/3", Game.GetField<Text>(header, "_callCountText").text);
        }

        // An outing: the gauge counts the time left against the planned span (base finish, or the finish when none is given).
        [Theory]
        [InlineData("2026-12-14 11:30:00", "2026-12-14 12:30:00", "", 0.5f)]
        [InlineData("2026-12-14 11:00:00", "2026-12-14 12:30:00", "2026-12-14 16:00:00", 0.1f)]
        public void DuringAnOutingTheGaugeShowsTheTimeLeft(string start, string finish, string baseFinish, float gauge)
        {
            var header = NewHeader();
            header.SetData(Top(2, 1, start, finish, baseFinish), Now, null);
            Assert.True(Shown(header, "_shortenTimeButton") && Shown(header, "_restTimeGauge"));
            Assert.False(Shown(header, "_callButton") || Shown(header, "_recoverCountButton") || Shown(header, "_recoverCountButtonDisabled"));
            Assert.Equal(1800, Game.GetField<int>(header, "_restSeconds"));
            Game.Wait(0.1f);
            Assert.Equal(gauge, Game.GetField<Slider>(Game.GetField<HeaderRestTimeGauge>(header, "_restTimeGauge"), "_gauge").value, 2);
        }
    }
}
