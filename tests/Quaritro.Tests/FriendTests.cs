// FriendList and DataTransfer through the Player and the server stand-in: two players become friends and break off,
// a password is set and a fresh device takes the player over; then the rules: the friend ties' changes, the transfer checks.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.Menu.DataTransfer;
using RALDATOR.UpperView;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// xUnit shares one server fixture across all tests in this class, but builds a new instance of
    /// the class for each test.
    /// </summary>
    public class FriendTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public FriendTests(GameServerFixture server)
        {
            _server = server;
            // This runs before every test, so each one starts with the server in normal mode.
            _server.Mode("{\"mode\":\"normal\"}");
        }

        /// <summary>
        /// The caller appends the nickname's JSON string. The 3000 of item "2" is what the
        /// taken-over device later shows as GemLabel "3,000".
        /// </summary>
        const string Setup = "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000},\"nickname\":";

        static int[] Ids(JsonObject state, string list) { return state["friend"][list].AsArray().Select(i => (int)i).ToArray(); }

        [Fact]
        public void APlayerFoundByIdIsAskedApprovesAndIsBrokenOffWithAndAWrongIdIsNotFound()
        {
            using var a = HomeSetup.AtHome(_server, Setup + "\"アオイ\"");
            using var b = HomeSetup.AtHome(_server, Setup + "\"ベニ\"");
            var tree = b.Run("tap MenuButton", "wait 8", "tap FriendButton", "wait 10", "tap pbIdSearch", "wait 2", "type ifUserId 99999", "tap pbOK", "wait 4", "tree");
            Assert.Contains("該当するプレイヤーが見つかりませんでした。", tree);
            tree = b.Run("tap OK", "wait 2", "tap pbIdSearch", "wait 2", "type ifUserId " + a.Uid, "tap pbOK", "wait 4", "tree");
            Assert.Contains("lbDesc \"このプレイヤーにフレンド申請しますか？\"", tree);
            Assert.Contains("lbNickname \"アオイ\"", tree);
            Assert.Contains("フレンド申請を送りました。", b.Run("tap pbYes", "wait 4", "tree"));
            // The request is recorded in the sender's "sent" list.
            Assert.Equal(new[] { int.Parse(a.Uid) }, Ids(HomeSetup.State(_server, b), "sent"));

            tree = a.Run("tap MenuButton", "wait 8", "tap FriendButton", "wait 10", "tap tabReceived/tabButton", "wait 3", "tree");
            Assert.Contains("lbNickname \"ベニ\"", tree);
            Assert.Contains("lbNewReceivedCount \"1\"", tree);
            Assert.Contains("フレンド申請を承認しました。", a.Run("tap pbApprove", "wait 2", "tap pbYes", "wait 4", "tree"));
            tree = a.Run("tap OK", "wait 4", "tap tabFriends/tabButton", "wait 3", "tree");
            Assert.Contains("lbNickname \"ベニ\"", tree);
            Assert.Contains("lbListCount \"1/11\"", tree);
            // Approval makes the tie on both sides: the requester's friends list now holds the
            // approver.
            Assert.Equal(new[] { int.Parse(a.Uid) }, Ids(HomeSetup.State(_server, b), "friends"));

            Assert.Contains("フレンドを解除しました。", a.Run("tap pbRemove", "wait 2", "tap pbYes", "wait 4", "tree"));
            Assert.Contains("lbListCount \"0/11\"", a.Run("tap OK", "wait 4", "tree"));
            Assert.Empty(Ids(HomeSetup.State(_server, b), "friends"));
        }

        [Fact]
        public void APasswordOfEightLettersLetsAFreshDevicePlayAsThePlayerAndTheOldOneIsTurnedAway()
        {
            using var a = HomeSetup.AtHome(_server, Setup + "\"アオイ\"");
            var tree = a.Run("tap MenuButton", "wait 8", "tap DataTransferButton", "wait 8", "tap settingButton", "wait 3",
                "type transerPassInput abc", "tap settingPopup(Clone)/settingButton", "wait 3", "tree");
            Assert.Contains("パスワードの文字数が正しくありません。", tree);
            // The refused password leaves the server state untouched.
            Assert.False((bool)HomeSetup.State(_server, a)["friend"]["is_set_password"]);
            tree = a.Run("tap OK", "wait 2", "type transerPassInput secret123", "tap settingPopup(Clone)/settingButton", "wait 4", "tree");
            Assert.Contains("引き継ぎIDを発行しました。", tree);
            var code = (string)HomeSetup.State(_server, a)["friend"]["private_code"];
            // The issued id shown in the input field is the server's private_code.
            Assert.Contains("transerIdInput [InputField \"" + code + "\"]", tree);
            Assert.True((bool)HomeSetup.State(_server, a)["friend"]["is_set_password"]);

            using var fresh = new PlayerProcess(_server);
            fresh.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14", "tap 引き継ぎ", "wait 3",
                "type transerIdInput " + code, "type transerPassInput secret123", "tap okButton", "wait 2", "tap はい", "wait 4");
            Assert.Contains("データの引き継ぎが完了しました。", fresh.Tree());
            tree = fresh.Run("tap はい", "wait 20", "tap OK", "wait 15", "tap tapScreenCollider", "wait 12", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.Contains("GemLabel \"3,000\"", tree);
            // The fresh device's requests carry the old player's uid.
            Assert.Contains("home/info?dlap_uid=" + a.Uid + "&", fresh.All.ToString());

            a.Restart();
            // The old device, still holding its former install token, is turned away.
            Assert.Contains("このデータは別の端末へ引き継がれています。", a.Run("wait 10", "tree"));
        }

        // ---- the rules, through the server's answers ----
        readonly HttpClient _http = new HttpClient();

        (string uid, string token) NewPlayer()
        {
            var data = Call("player/create", null, null)["data"];
            _server.Admin("player", "{\"uid\":\"" + data["uid"] + "\",\"tutorial_step\":0,\"cards\":[1001]}");
            return ((string)data["uid"], (string)data["install_token"]);
        }

        JsonNode Call(string api, (string uid, string token)? p, Dictionary<string, string> form)
        {
            form ??= new Dictionary<string, string>();
            if (p != null) { form["uid"] = p.Value.uid; form["install_token"] = p.Value.token; }
            // A call blocks on .Result. The uid and install_token go in the form whenever a player
            // is given.
            return JsonNode.Parse(_http.PostAsync(_server.Endpoint + api, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        }

        int Error(string api, (string uid, string token) p, Dictionary<string, string> form = null)
        {
            var answer = Call(api, p, form);
            // Success maps to 0; any other result gives the server's error_status.
            return (int)answer["result"] == 1 ? 0 : (int)answer["error"]["error_status"];
        }

        int Tie(string api, (string uid, string token) p, (string uid, string token) to) { return Error("friend/" + api, p, new Dictionary<string, string> { ["dlap_uid_to"] = to.uid }); }

        // A request stands until approved, refused or withdrawn; friends only through an approval; each change once (3201 NotRequestedFrined otherwise).
        [Fact]
        public void FriendTiesChangeOnlyFromTheStateEachStepNeeds()
        {
            var a = NewPlayer();
            var b = NewPlayer();
            // Approving with no request pending is refused.
            Assert.Equal(3201, Tie("approve", a, b));
            Assert.Equal(0, Tie("apply", a, b));
            Assert.Equal(3201, Tie("apply", a, b));
            // A reverse request is refused too while a's request is pending.
            Assert.Equal(3201, Tie("apply", b, a));
            Assert.Equal(3201, Tie("approve", a, b));
            Assert.Equal(0, Tie("withdraw", a, b));
            // Withdrawal already ended the request, so there is nothing left to refuse.
            Assert.Equal(3201, Tie("refuse", b, a));
            Assert.Equal(0, Tie("apply", a, b));
            Assert.Equal(0, Tie("refuse", b, a));
            // A refused request cannot be approved afterwards.
            Assert.Equal(3201, Tie("approve", b, a));
            Assert.Equal(0, Tie("apply", b, a));
            Assert.Equal(0, Tie("approve", a, b));
            var lists = Call("friend/lists", b, null)["data"];
            Assert.Equal(a.uid, lists["friend_list"][0]["dlap_uid"].ToString());
            Assert.True((bool)lists["friend_list"][0]["is_new"]);
            // Reading the list once clears is_new.
            Assert.False((bool)Call("friend/lists", b, null)["data"]["friend_list"][0]["is_new"]);
            Assert.False((bool)Call("friend/search", a, new Dictionary<string, string> { ["friend_code"] = b.uid })["data"]["list_user_data"]["is_requestable"]);
            Assert.Equal(0, Tie("break_off", b, a));
            // The tie is already broken, so a second break_off is refused.
            Assert.Equal(3201, Tie("break_off", a, b));
            Assert.True((bool)Call("friend/search", a, new Dictionary<string, string> { ["friend_code"] = b.uid })["data"]["list_user_data"]["is_requestable"]);
        }

        // The server's checks: 8 to 16 letters and digits, an id no one else holds (3401), the right password (3402), not one's own data (3404),
        // and a password used once.
        [Fact]
        public void TransferNeedsAFreeIdTheRightPasswordAndAnotherPlayersDataOnce()
        {
            var a = NewPlayer();
            var b = NewPlayer();
            var code = (string)Call("transfer/detail", a, null)["data"]["transfer_detail"]["private_code"];
            Dictionary<string, string> Form(string id, string password) { return new Dictionary<string, string> { ["private_code"] = id, ["password"] = password }; }
            // A six-letter password is refused with 3402, the same status as a wrong password.
            Assert.Equal(3402, Error("transfer/edit", a, Form(code, "short1")));
            Assert.Equal(3402, Error("transfer/run", b, Form(code, "")));
            Assert.Equal(0, Error("transfer/edit", a, Form(code, "secret123")));
            // The id already holds a's password, so b cannot claim it.
            Assert.Equal(3401, Error("transfer/edit", b, Form(code, "other1234")));
            Assert.Equal(3402, Error("transfer/run", b, Form(code, "secret124")));
            Assert.Equal(3404, Error("transfer/run", a, Form(code, "secret123")));
            var result = Call("transfer/run", b, Form(code, "secret123"))["data"]["transfer_result"];
            Assert.Equal(a.uid, (string)result["uid"]);
            // The old install token stops working after the transfer (1003).
            Assert.Equal(1003, Error("home/info", a));
            Assert.Equal(0, Error("home/info", (a.uid, (string)result["install_token"])));
            // The password has been used once, so the same run fails.
            Assert.Equal(3402, Error("transfer/run", b, Form(code, "secret123")));
        }
    }

    // DataTransferUtility.CheckInputAndGetError: the id's, then the password's characters and length (8 to 16), the client's own check.
    [Collection("Game")]
    public class TransferInputTests
    {
        /// <summary>
        /// An empty expected message means the input passes. "ABC123" has 6 letters and "secret1"
        /// has 7, both under the minimum of 8.
        /// </summary>
        [Theory]
        [InlineData("ABCDE12345", "secret123", "")]
        [InlineData("ABCDE-1234", "secret123", "IDに使えない文字が含まれています。")]
        [InlineData("ABC123", "secret123", "IDの文字数が正しくありません。")]
        [InlineData("ABCDE12345", "secret12!", "パスワードに使えない文字が含まれています。")]
        [InlineData("ABCDE12345", "secret1", "パスワードの文字数が正しくありません。")]
        public void TheIdAndPasswordAreLettersAndDigitsOfEightToSixteen(string id, string password, string message)
        {
            Game.Goto(SceneType.SampleTop);
            Assert.Equal(message, DataTransferUtility.CheckInputAndGetError(id, password));
        }
    }
}
