// The game's start through the Player and the server stand-in: registration, agreement, naming, Top, Home, the server's answers that stop it, and sample 12's downloads.
using System.IO;
using System.Linq;
using Xunit;

namespace Quaritro.Tests
{
    public class StartTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public StartTests(GameServerFixture server)
        {
            _server = server;
            // xUnit builds a new instance for every test while the fixture is shared, so this puts
            // back the normal mode that an earlier test may have left set to an error, maintenance
            // or force update.
            _server.Mode("{\"mode\":\"normal\"}");
        }

        /// <summary>
        /// Matches only a line equal to the name, so only an unindented root with no suffix counts;
        /// indented children never match.
        /// </summary>
        static bool HasRoot(string tree, string name) { return tree.Split('\n').Contains(name); }

        /// <summary>
        /// Matches at any depth, either the bare name or the name followed by a space and its tag
        /// or label, so a longer name that merely starts with it does not count.
        /// </summary>
        static bool Shows(string tree, string name) { return tree.Split('\n').Any(l => l.Trim() == name || l.TrimStart().StartsWith(name + " ")); }

        PlayerProcess FirstLaunch()
        {
            var player = new PlayerProcess(_server);
            // The agree button stays disabled until both toggles are on, so both taps must come
            // before it.
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14");
            return player;
        }

        // A first-launched player with the new-game choice made, at the name popup.
        PlayerProcess AtNamePopup()
        {
            var player = FirstLaunch();
            player.Run("tap はじめから", "wait 3");
            return player;
        }

        PlayerProcess AtTop()
        {
            var player = FirstLaunch();
            // The check confirms the server took the change before the restart.
            Assert.Contains("\"tutorial_step\":0", _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"tutorial_step\":0}"));
            player.Restart();
            player.Run("wait 20", "tap OK", "wait 15");
            return player;
        }

        [Fact]
        public void FirstLaunchRegistersAgreesWakesUpAndATapGoesToNameSetting()
        {
            // The server log is shared by every test, so calls are read only from this point on.
            int from = _server.Log().Length;
            using var player = new PlayerProcess(_server);
            var tree = player.Run("wait 6", "tree");
            Assert.True(Shows(tree, "AgreementPopup(Clone)"), tree);
            Assert.Contains("agreeButton [Button disabled]", tree);
            Assert.Contains("player/create", _server.Calls(from));
            Assert.DoesNotContain("agreement/agree", _server.Calls(from));

            Assert.Contains("agreeButton [Button]", player.Run("tap ruleToggle", "tap policyToggle", "tree"));
            tree = player.Run("tap agreeButton", "wait 3", "tree");
            Assert.True(HasRoot(tree, "Boot"), tree);
            Assert.False(Shows(tree, "AgreementPopup(Clone)"), tree);
            // Intersect keeps the log's order and drops repeats, so this checks that the three
            // calls came in this order, whatever other calls came between them.
            Assert.Equal(new[] { "agreement/agree", "boot/install", "boot/wakeup" }, _server.Calls(from).Intersect(new[] { "agreement/agree", "boot/install", "boot/wakeup" }));

            // Well before the 5 seconds the boot waits for a tap.
            tree = player.Run("tap screen", "wait 2", "tree");
            Assert.True(HasRoot(tree, "NameSetting"), tree);
            Assert.Contains("データ引き継ぎを行いますか？", tree);
        }

        [Fact]
        public void NameSettingRefusesEmptyAndTooLongNamesAndAcceptsAGoodOne()
        {
            using var player = AtNamePopup();
            var tree = player.Run("type userNameInput ", "tap executeButton", "wait 1", "tree");
            Assert.Contains("executeButton [Button disabled]", tree);
            Assert.False(Shows(tree, "confirmPopup(Clone)"), tree);

            // Eleven characters, one over the limit of 10.
            tree = player.Run("type userNameInput あいうえおかきくけこさ", "tap executeButton", "wait 1", "tree");
            Assert.Contains("ニックネームは10文字以内で入力してください。", tree);
            Assert.False(Shows(tree, "confirmPopup(Clone)"), tree);

            tree = player.Run("tap OK", "wait 1", "type userNameInput たろう", "tap executeButton", "wait 1", "tree");
            Assert.Contains("userNameLabel \"たろう\"", tree);
            // Taken after the confirm popup is open, so only the calls caused by the OK tap are
            // counted.
            int from = _server.Log().Length;
            tree = player.Run("tap confirmPopup(Clone)/okButton", "wait 3", "tree");
            Assert.Contains("\"nickname\":\"たろう\"", _server.Admin("player", "{\"uid\":\"" + player.Uid + "\"}"));
            // A new player named goes first to the tutorial's draw; once named, a start goes on to Top.
            Assert.True(HasRoot(tree, "GachaPlay"), tree);
            Assert.Equal(new[] { "player/edit_name", "gacha/play" }, _server.Calls(from).Intersect(new[] { "player/edit_name", "gacha/play" }));
            player.Restart();
            tree = player.Run("wait 20", "tap OK", "wait 15", "tree");
            Assert.True(HasRoot(tree, "Top"), tree);
        }

        [Fact]
        public void NameSettingRefusesANameHoldingAnNgWord()
        {
            using var player = AtNamePopup();
            var tree = player.Run("type userNameInput たばかろう", "tap executeButton", "wait 1", "tree");
            Assert.Contains("ニックネームに使えない言葉が含まれています。", tree);
            Assert.False(Shows(tree, "confirmPopup(Clone)"), tree);
        }

        [Fact]
        public void SecondStartSkipsRegistrationAndTheAgreement()
        {
            using var player = FirstLaunch();
            player.Restart();
            // Taken after the restart, so the first launch's registration is not counted.
            int from = _server.Log().Length;
            var tree = player.Run("wait 20", "tree");
            Assert.DoesNotContain("player/create", _server.Calls(from));
            Assert.DoesNotContain("agreement/agree", _server.Calls(from));
            Assert.Contains("boot/start", _server.Calls(from));
            Assert.False(Shows(tree, "AgreementPopup(Clone)"), tree);
            Assert.True(HasRoot(tree, "NameSetting"), tree);
        }

        [Fact]
        public void TopTapGoesToLoginBonusOrHome()
        {
            using var player = AtTop();
            var tree = player.Tree();
            Assert.True(HasRoot(tree, "Top"), tree);
            int from = _server.Log().Length;
            var output = player.Run("tap tapScreenCollider", "wait 12");
            tree = player.Tree();
            Assert.Contains("home/info", _server.Calls(from));
            // Either scene is accepted, since the start may or may not show a login bonus.
            Assert.True(HasRoot(tree, "LoginBonus") || HasRoot(tree, "Home"), tree);
            Assert.DoesNotContain("Exception:", output);
        }

        [Fact]
        public void HomeOpensWithWhatHomeInfoReturnedAndItsHubButtons()
        {
            using var player = AtTop();
            // The second tap closes the daily bonus so that Home shows.
            var output = player.Run("tap tapScreenCollider", "wait 12", "tap dailyBonusPrefab(Clone)/tapScreenCollider", "wait 12");
            var tree = player.Tree();
            Assert.True(HasRoot(tree, "Home"), output + tree);
            Assert.DoesNotContain("Exception:", output);
            // home/info: the first day's login bonus coin, nothing to receive, no mission badge.
            Assert.Contains("  CoinLabel \"1\"", tree);
            Assert.Contains("  ReceivableCountLabel \"0\"", tree);
            Assert.Contains("  lbMission \"0\"", tree);
            foreach (var hub in new[] { "QuestButton", "GachaButton", "CardButton", "StoryButton", "MenuButton", "MissionButton" })
                Assert.Contains("\n  " + hub + " [Button]", tree);
        }

        [Theory]
        [InlineData("maintenance", "Maintenance")]
        [InlineData("force_update", "ForceUpdate")]
        public void TheServerStoppingTheStartLeadsToItsScene(string mode, string scene)
        {
            _server.Mode("{\"mode\":\"" + mode + "\"}");
            int from = _server.Log().Length;
            using var player = new PlayerProcess(_server);
            var tree = player.Run("wait 8", "tree");
            Assert.True(HasRoot(tree, scene), tree);
            Assert.False(HasRoot(tree, "NameSetting"), tree);
            // The start stops there: the user check is not sent again behind the scene.
            Assert.Single(_server.Calls(from), c => c == "player/create");
        }

        // Confirms a good name while the server answers every call with the error code.
        string NameConfirmedAgainstError(int code)
        {
            using var player = AtNamePopup();
            player.Run("type userNameInput たろう", "tap executeButton", "wait 1");
            // The error mode is set only after the popup is reached, so only the confirm meets the
            // error.
            _server.Mode("{\"mode\":\"error\",\"code\":" + code + "}");
            return player.Run("tap confirmPopup(Clone)/okButton", "wait 2", "tree");
        }

        [Theory]
        [InlineData(1100)]
        [InlineData(9500)]
        public void APlatformErrorCodeShowsTheConnectionErrorAlert(int code)
        {
            var tree = NameConfirmedAgainstError(code);
            Assert.Contains("titleText \"通信エラー\"", tree);
            Assert.Contains("通信に失敗しました。通信環境の良い場所で再度お試しください。", tree);
        }

        [Fact]
        public void AContentErrorCodeShowsItsOwnMessage()
        {
            var tree = NameConfirmedAgainstError(3101);
            Assert.Contains("titleText \"確認\"", tree);
            Assert.Contains("LPはすでに満タンです。", tree);
        }

        [Fact]
        public void ATimeoutOffersThreeRetriesThenGivesUpAndARetryCanSucceed()
        {
            using var front = new TimeoutFront(_server);
            using var player = new PlayerProcess(_server, endpoint: front.Endpoint);
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14", "tap はじめから", "wait 3",
                "type userNameInput たろう", "tap executeButton", "wait 1");
            front.TimeOut = "player/edit_name";
            var tree = player.Run("tap confirmPopup(Clone)/okButton", "wait 1", "tree");
            // Each はい times out again, so after retry n the count is n + 1: 2, 3, then 4 after the
            // third.
            for (int retry = 1; retry <= 3; retry++)
            {
                Assert.Contains("通信がタイムアウトしました。再試行しますか？", tree);
                tree = player.Run("tap はい", "wait 1", "tree");
                Assert.Equal(retry + 1, front.TimedOut);
            }
            Assert.Contains("通信がタイムアウトしました。通信環境の良い場所で再度お試しください。", tree);
            Assert.DoesNotContain("再試行しますか", tree);

            // Another try, answered this time.
            player.Run("tap OK", "wait 3", "tap はじめから", "wait 3", "type userNameInput じろう", "tap executeButton", "wait 1");
            // The first attempt still times out; clearing the timeout lets the retry reach the
            // server.
            Assert.Contains("再試行しますか", player.Run("tap confirmPopup(Clone)/okButton", "wait 1", "tree"));
            front.TimeOut = null;
            player.Run("tap はい", "wait 3");
            Assert.Contains("\"nickname\":\"じろう\"", _server.Admin("player", "{\"uid\":\"" + player.Uid + "\"}"));
        }

        [Fact]
        public void ATransferredUserIsWipedAndStartsAgainFromBoot()
        {
            using var player = AtNamePopup();
            var uid = player.Uid;
            player.Run("type userNameInput たろう", "tap executeButton", "wait 1");
            _server.Mode("{\"mode\":\"error\",\"code\":1003}");
            var tree = player.Run("tap confirmPopup(Clone)/okButton", "wait 2", "tree");
            Assert.Contains("このデータは別の端末へ引き継がれています。タイトル画面に戻ります。", tree);

            // Normal mode is set before OK so that the new registration is answered.
            _server.Mode("{\"mode\":\"normal\"}");
            int from = _server.Log().Length;
            tree = player.Run("tap OK", "wait 8", "tree");
            Assert.Contains("player/create", _server.Calls(from));
            // The last uid logged is the one from the new registration, and it must differ from
            // the wiped one.
            Assert.NotEqual(uid, System.Text.RegularExpressions.Regex.Matches(player.All.ToString(), @"New uid is \[(\d+)\]").Last().Groups[1].Value);
            Assert.True(Shows(tree, "AgreementPopup(Clone)"), tree);
        }

        [Fact]
        public void Sample12PreDownloadsLoadsOrDownloadsAndDeletes()
        {
            using var player = new PlayerProcess(_server, scene: "SampleTop");
            int from = _server.Log().Length;
            player.Run("wait 1", "tap サンプル１２：リソースローダー", "wait 3");
            string File(string name) { return Path.Combine(player.DataDir, "img", "card_item_image", name); }
            var evolve = Enumerable.Range(1, 5).Select(i => File("card_evolve_" + i + ".jpg")).ToArray();
            Assert.All(evolve, f => Assert.True(System.IO.File.Exists(f), f));
            // One download for each of the five evolve images.
            Assert.Equal(5, _server.Log().Skip(from).Count(l => l.Contains("download /appli/img/card_item_image/card_evolve_")));

            // The second tap finds the file on disk, so card_1 is downloaded only once.
            player.Run("tap loadOrDownloadButton", "wait 2", "tap loadOrDownloadButton", "wait 2");
            Assert.True(System.IO.File.Exists(File("card_1.jpg")));
            Assert.Equal(1, _server.Log().Skip(from).Count(l => l.Contains("download /appli/img/card_item_image/card_1.jpg")));

            player.Run("tap deleteFileButton", "wait 1");
            Assert.All(evolve.Append(File("card_1.jpg")), f => Assert.False(System.IO.File.Exists(f), f));
        }
    }
}
