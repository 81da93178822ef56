// MissionList through the Player and the server stand-in: the lists' progress and a reward received; the missions' completion rules.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

namespace Quaritro.Tests
{
    public class MissionTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public MissionTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        [Fact]
        public void ListsShowProgressAndAFinishedMissionsRewardIsReceivedOnce()
        {
            // The beginner missions taken: Home's button opens the normal lists.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001,3001],\"missions_received\":[1,2,3,68,5]");
            int coins = HomeSetup.Item(HomeSetup.State(_server, player), 1);
            Assert.Contains("lbMission \"1\"", player.Tree());

            var tree = player.Run("tap MissionButton", "wait 10", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "MissionList"), tree);
            Assert.Contains("titleText \"通常ミッション\"", tree);
            var first = HomeSetup.Block(tree, "0");
            Assert.Contains("lbName \"キャラクターを<color=#be1374>3</color>人集める\"", first);
            Assert.Contains("lbProgress \"3/3\"", first);
            Assert.Contains("lbProgress \"1/10\"", tree);
            Assert.Contains("activeButtonText \"通常\"", tree);

            // An unfinished mission's button does nothing; the finished one's reward comes in its popup.
            int from = _server.Log().Length;
            tree = player.Run("tap 1/pbReceive", "wait 2", "tap 0/pbReceive", "wait 5", "tree");
            Assert.Equal(new[] { "mission/get_bonus" }, _server.Calls(from).Where(c => c.StartsWith("mission/get_bonus")));
            Assert.Contains("lbTitle \"報酬受け取り\"", tree);
            Assert.Contains("lbName \"コイン\"", tree);
            var state = HomeSetup.State(_server, player);
            Assert.Equal(coins + 100, HomeSetup.Item(state, 1));
            Assert.Contains(101, state["missions_received"].AsArray().Select(n => (int)n));

            // Redrawn: received, last, its button off; the other tab lists the story missions; Home's badge is cleared.
            tree = player.Run("tap pbClose", "wait 3", "tree");
            var last = HomeSetup.Block(tree, "2");
            Assert.Contains("lbProgress \"3/3\"", last);
            Assert.Contains("pbReceive [Button disabled]", last);
            Assert.Contains("badgeReceived", last);
            tree = player.Run("tap inactiveButton", "wait 5", "tree");
            Assert.Contains("titleText \"ストーリーミッション\"", tree);
            Assert.Contains("lbProgress \"0/5\"", tree);
            tree = player.Run("tap backButton", "wait 8", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.Contains("lbMission \"0\"", tree);
        }

        [Fact]
        public void TheBeginnerBattleMissionsButtonShowsItsGuideUntilClosed()
        {
            // The beginner list (missions still to take); the quest clear's button (mission 68, the fourth) opens the battle guide.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,2001,3001]");
            var tree = player.Run("tap MissionButton", "wait 10", "tap 3/pbReceive", "wait 3", "tree");
            Assert.Contains("lbName \"クエストを<color=#be1374>1</color>回クリアする\"", HomeSetup.Block(tree, "3"));
            Assert.Contains("lbCount \"1/1\"", HomeSetup.Block(tree, "pfBattleGuidePopup(Clone)"));
            Assert.DoesNotContain("Exception:", tree);   // the cells and the guide copied from their prefab wake whole
            Assert.False(HomeSetup.Shows(player.Run("tap pfBattleGuidePopup(Clone)/closeButton", "wait 2", "tree"), "pfBattleGuidePopup(Clone)"));
        }

        [Fact]
        public void AMissionIsReceivableOnceFinishedAndOnlyOnceAndBeginnerMissionsAreTakenAsTheyFinish()
        {
            using var http = new HttpClient();
            JsonObject Call(string api, string uid, params (string key, string value)[] values)
            {
                var form = new Dictionary<string, string> { ["uid"] = uid };
                foreach (var v in values) form[v.key] = v.value;
                return (JsonObject)JsonNode.Parse(http.PostAsync(_server.Endpoint + api, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
            }
            var uid = (string)Call("player/create", "")["data"]["uid"];
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"tutorial_step\":0,\"cards\":[1001,2001]}");

            // Progress stops at the need: two characters of three, not finished (9).
            JsonObject Mission(int id) => (JsonObject)Call("mission/lists", uid)["data"]["mission_lists"].AsArray()
                .SelectMany(g => g["mission_list"].AsArray()).First(m => (int)m["m_mission_id"] == id);
            Assert.Equal((2, 3, 9), ((int)Mission(101)["clear_count"], (int)Mission(101)["need_count"], (int)Mission(101)["status"]));
            Assert.Equal(3301, (int)Call("mission/get_bonus", uid, ("m_mission_id_list", "[101]"))["error"]["error_status"]);

            // A third character finishes it (1); received once (0), then refused; a beginner mission is not received here.
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"cards\":[3001]}");
            Assert.Equal(1, (int)Mission(101)["status"]);
            var got = Call("mission/get_bonus", uid, ("m_mission_id_list", "[101]"))["data"];
            Assert.Equal(100, (int)got["get_mission_bonus_list"][0]["give_count"]);
            Assert.Equal(0, (int)Mission(101)["status"]);
            Assert.Equal(3301, (int)Call("mission/get_bonus", uid, ("m_mission_id_list", "[101]"))["error"]["error_status"]);
            Assert.Equal(3301, (int)Call("mission/get_bonus", uid, ("m_mission_id_list", "[3]"))["error"]["error_status"]);

            // The beginner list takes the finished ones as it is read (1 this once, 0 after); Home shows them until all are taken.
            int Status(JsonNode list, int id) => (int)list["beginner_mission"]["mission_list"].AsArray().First(m => (int)m["m_mission_id"] == id)["status"];
            var beginner = Call("mission/beginner_list", uid)["data"];
            Assert.Equal((1, 9, 9), (Status(beginner, 3), Status(beginner, 1), Status(beginner, 5)));
            beginner = Call("mission/beginner_list", uid)["data"];
            Assert.Equal(0, Status(beginner, 3));
            Assert.True((bool)Call("home/info", uid)["data"]["mission"]["is_beginner"]);
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"missions_received\":[1,2,68]}");
            beginner = Call("mission/beginner_list", uid)["data"];
            Assert.Equal(1, Status(beginner, 5));   // the group's clear, with the last of the others
            Assert.False((bool)Call("home/info", uid)["data"]["mission"]["is_beginner"]);
        }
    }
}
