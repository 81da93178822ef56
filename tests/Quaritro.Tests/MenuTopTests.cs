// The menu screens through the Player and the server stand-in, each from Home: MenuTop's buttons (popups, web views, screens,
// back to the title), the cache clear, the options kept over a restart (and the title screen's support popup), the user detail
// with a refused name, the titles (list, set, bonus, shown on the user detail) and the news read; then the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class MenuTopTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public MenuTopTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        const string Setup = "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000}";
        const string Back = "tap NavigationController(Singleton)/backButton";

        [Fact]
        public void EachMenuButtonOpensItsScreenOrPopup()
        {
            using var player = AtHome(_server, Setup);
            var tree = player.Run("tap MenuButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "MenuTop"), tree);
            Assert.False(Shows(tree, "badgeTitleNotice"));
            Assert.Contains("titleText \"メニュー\"", tree);

            // Related sites: a popup whose links open the browser; closed again.
            tree = player.Run("tap RelationButton", "wait 2", "tree");
            Assert.True(Shows(tree, "Menu_RelatedSites(Clone)"), tree);
            var output = player.Run("tap oficialPageButton", "tap Menu_RelatedSites(Clone)/closeButton", "wait 2", "tree");
            Assert.Contains("OpenURL: https://products.example/game/", output);
            Assert.False(Shows(output, "Menu_RelatedSites(Clone)"));

            // Help and support: the web view popup with its title, on the page's address.
            output = player.Run("tap HelpButton", "wait 2", "tree");
            Assert.Contains("/webview/page/help?uid=", output);
            Assert.Contains("titleCaption \"遊び方\"", output);
            output = player.Run("tap WebviewPopup(Clone)/closeButton", "wait 2", "tap SupportButton", "wait 2", "tree");
            Assert.Contains("/webview/page/support?uid=", output);
            Assert.Contains("titleCaption \"お問い合わせ\"", output);
            player.Run("tap WebviewPopup(Clone)/closeButton", "wait 2");

            // The screens, each back to the menu; the data transfer's last (its answers are the friend list's).
            foreach (var (button, scene) in new[] { ("MovieButton", "AlbumMovie"), ("UserInfoButton", "UserDetail"), ("RankButton", "TitleList") })
            {
                tree = player.Run("tap " + button, "wait 5", "tree");
                Assert.True(HasRoot(tree, scene), button + ":\n" + tree);
                tree = player.Run(Back, "wait 5", "tree");
                Assert.True(HasRoot(tree, "MenuTop"), tree);
            }
            tree = player.Run("tap DataTransferButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "DataTransfer"), tree);
        }

        [Fact]
        public void BackToTheTitleAndCacheClearDeletesTheDownloadsAndStartsOverFromNameSetting()
        {
            using var player = AtHome(_server, Setup);
            // Back to the title: no stays, yes goes to Top, whose tap leads to Home again.
            var tree = player.Run("tap MenuButton", "wait 5", "tap TitleBackButton", "wait 2", "tree");
            Assert.Contains("messageText \"タイトル画面に戻りますか？\"", tree);
            tree = player.Run("tap いいえ", "wait 2", "tree");
            Assert.True(HasRoot(tree, "MenuTop"), tree);
            tree = player.Run("tap TitleBackButton", "wait 2", "tap はい", "wait 10", "tree");
            Assert.True(HasRoot(tree, "Top"), tree);
            tree = player.Run("tap tapScreenCollider", "wait 12", "tree");
            Assert.True(HasRoot(tree, "Home"), tree);

            // The cache: no keeps the downloads, yes deletes them.
            player.Run("tap MenuButton", "wait 5", "tap ChacheButton", "wait 2", "tap いいえ", "wait 2");
            Assert.True(Directory.Exists(Path.Combine(player.DataDir, "img")));

            tree = player.Run("tap ChacheButton", "wait 2", "tap はい", "wait 3", "tree");
            Assert.Contains("messageText \"キャッシュを削除しました。タイトル画面に戻ります。\"", tree);
            Assert.False(Directory.Exists(Path.Combine(player.DataDir, "img")));
            Assert.False(Directory.Exists(Path.Combine(player.DataDir, "data")));
            // The player stays (its uid is kept); the master and the resources are downloaded again.
            tree = player.Run("tap OK", "wait 10", "tree");
            Assert.True(HasRoot(tree, "NameSetting"), tree);
            Assert.Contains("をダウンロードします。", tree);
            Assert.Contains("/resource/update?dlap_uid=" + player.Uid, player.All.ToString());
        }

        [Fact]
        public void OptionsAreSavedAndReadAgainOnTheNextStart()
        {
            using var player = AtHome(_server, Setup);
            var tree = player.Run("tap MenuButton", "wait 5", "tap OptionButton", "wait 3", "tree");
            var popup = Block(tree, "optionPopupPrefab(Clone)");
            Assert.Contains("bgmVolumeLabel \"70\"", popup);
            Assert.Contains("pushOn [Toggle on]", popup);
            // The tabs: the second one chosen.
            popup = Block(player.Run("tap tabs1/tabButton", "wait 1", "tree"), "optionPopupPrefab(Clone)");
            Assert.True(Shows(Block(popup, "tabs1"), "tabActiveButton"), popup);
            Assert.False(Shows(Block(popup, "tabs0"), "tabActiveButton"));

            // BGM and SE muted and push notices off, kept with OK; the voice muted then cancelled.
            player.Run("tap bgmMuteInactive", "tap seMuteInactive", "tap pushOff", "wait 1", "tap optionPopupPrefab(Clone)/okButton", "wait 2");
            popup = Block(player.Run("tap OptionButton", "wait 3", "tap voiceMuteInactive", "wait 1", "tree"), "optionPopupPrefab(Clone)");
            Assert.Contains("voiceVolumeLabel \"0\"", popup);
            player.Run("tap optionPopupPrefab(Clone)/cancelButton", "wait 2");

            // The next start: the title screen's support popup on the way (its contact page), then the options as kept.
            player.Restart();
            tree = player.Run("wait 35", "tap supportButton", "wait 2", "tree");
            Assert.True(Shows(Block(tree, "TopSupportPopup(Clone)"), "contactButton"), tree);
            var output = player.Run("tap contactButton", "wait 2", "tree");
            Assert.Contains("/webview/page/support?uid=", output);
            player.Run("tap WebviewPopup(Clone)/closeButton", "wait 1", "tap TopSupportPopup(Clone)/closeButton", "wait 2",
                "tap tapScreenCollider", "wait 12");
            popup = Block(player.Run("tap MenuButton", "wait 5", "tap OptionButton", "wait 3", "tree"), "optionPopupPrefab(Clone)");
            Assert.Contains("bgmVolumeLabel \"0\"", popup);
            Assert.Contains("seVolumeLabel \"0\"", popup);
            Assert.Contains("voiceVolumeLabel \"70\"", popup);
            Assert.True(Shows(popup, "bgmMuteActive"), popup);
            Assert.Contains("pushOn [Toggle off]", popup);
            Assert.Contains("pushOff [Toggle on]", popup);
            // Unmuted: the volume before the mute comes back.
            popup = Block(player.Run("tap bgmMuteActive", "wait 1", "tree"), "optionPopupPrefab(Clone)");
            Assert.Contains("bgmVolumeLabel \"70\"", popup);
        }

        [Fact]
        public void UserDetailShowsThePlayersValuesAndANameWithAnNgWordIsRefused()
        {
            using var player = AtHome(_server, Setup);
            var tree = player.Run("tap MenuButton", "wait 5", "tap UserInfoButton", "wait 5", "tree");
            var detail = Block(tree, "UserDetail");
            Assert.Contains("rank \"RANK<color=#be1374>1</color>\"", detail);
            Assert.Contains("userId \"" + player.Uid + "\"", detail);
            Assert.Contains("birthday \"未設定\"", detail);

            // A nickname with an NG word: the popup's own check refuses it, and the server keeps none.
            tree = player.Run("tap editUserNameButton", "wait 2", "type userNameInput あほ太郎", "tap executeButton", "wait 1", "tree");
            Assert.Contains("messageText \"ニックネームに使えない言葉が含まれています。\"", tree);
            Assert.Null((string)State(_server, player)["nickname"]);
            // A good one: confirmed, shown and kept.
            tree = player.Run("tap OK", "wait 1", "type userNameInput みどり", "tap executeButton", "wait 1", "tap confirmPopup(Clone)/okButton", "wait 3", "tree");
            Assert.Contains("userName \"みどり\"", Block(tree, "UserDetail"));
            Assert.Equal("みどり", (string)State(_server, player)["nickname"]);

            // The favourite deck's link: its first card, set there, leads the user detail.
            tree = player.Run("tap changeFavoriteButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "FavoriteDeckEdit"), tree);
            var output = player.Run("tap favoriteLayoutGroup/FavoriteCardObject(Clone)", "wait 3", "tap キャラクター2", "wait 3", Back, "wait 6", "tree");
            Assert.True(HasRoot(output, "UserDetail"), output);
            Assert.Contains("\"leader_card\":{\"card_number\":2,\"m_card_id\":2001", output);
            Assert.Contains("card_2001.png", output);
        }

        [Fact]
        public void TitlesAreListedOneIsSetAndShowsOnUserDetailAndABonusIsTaken()
        {
            // Three titles gained: Home shows each once, and leads to the title list.
            using var player = AtHome(_server, Setup + ",\"glories\":[1,2,3]");
            var tree = player.Tree();
            Assert.Contains("lbDesc \"称号「カード収集家」を獲得しました！\"", tree);
            Assert.Equal(3, Count(tree, "pfHomeTitleGetPopup(Clone)"));
            tree = player.Run("tap pfHomeTitleGetPopup(Clone)/pbGotoTitleList", "wait 5", "tree");
            Assert.True(HasRoot(tree, "TitleList"), tree);
            var list = Block(tree, "titleListerView");
            Assert.Contains("nameText \"新米マネージャー\"", list);
            Assert.Contains("stateText \"獲得済み\"", Block(list, "0"));
            // One not held: the code's own check leaves its buttons off.
            var veteran = Block(list, "nameText \"ベテラン\"", true);
            Assert.Contains("stateText \"未獲得\"", veteran);
            Assert.Contains("mainButton [Button disabled]", veteran);
            Assert.Contains("bonusButton [Button disabled]", veteran);

            // The first set as the main title; the second's bonus taken, once.
            list = Block(player.Run("tap layoutGroup/0/mainButton", "wait 3", "tree"), "titleListerView");
            Assert.Contains("stateText \"メイン称号に設定中\"", Block(list, "0"));
            int coins = Item(State(_server, player), 1);
            tree = player.Run("tap layoutGroup/1/bonusButton", "wait 3", "tree");
            Assert.Contains("messageText \"コイン×100を受け取りました。\"", tree);
            Assert.Contains("bonusButton [Button disabled]", Block(Block(tree, "titleListerView"), "1"));
            var state = State(_server, player);
            Assert.Equal("[1,0]", state["set_glory_list"].ToJsonString());
            Assert.Equal("[2]", state["glory_bonuses_taken"].ToJsonString());
            Assert.Equal(coins + 100, Item(state, 1));

            // Home's and the menu's badges for the bonuses left; the user detail shows the main title.
            tree = player.Run("tap OK", "wait 1", Back, "wait 10", "tree");
            Assert.True(Shows(Block(tree, "Home"), "menuNoticeBadge"), tree);
            tree = player.Run("tap MenuButton", "wait 5", "tree");
            Assert.True(Shows(Block(tree, "MenuTop"), "badgeTitleNotice"), tree);
            var output = player.Run("tap UserInfoButton", "wait 5", "tree");
            Assert.Contains("\"set_glory_list\":[1,0]", output);
            Assert.Contains("title_thumb_1.png", output);
        }

        [Fact]
        public void ReadingTheNewsClearsItsBadge()
        {
            using var player = AtHome(_server, Setup);
            var tree = player.Tree();
            Assert.True(Shows(Block(tree, "Home"), "newsBadge"), tree);

            // Both tabs read, an entry opened on its page.
            int from = _server.Log().Length;
            tree = player.Run("tap NewsButton", "wait 3", "tree");
            var news = Block(tree, "Home_News(Clone)");
            Assert.Contains("description \"イベント開催のお知らせ\"", news);
            var output = player.Run("tap Home_NewsContent(Clone)/button", "wait 2", "tree");
            Assert.Contains("/webview/information/detail/1?uid=", output);
            player.Run("tap WebviewPopup(Clone)/closeButton", "wait 1");
            news = Block(player.Run("tap updateButtonInactive", "wait 3", "tree"), "Home_News(Clone)");
            Assert.Contains("description \"サーバーのお知らせ\"", news);
            Assert.Equal(2, _server.Calls(from).Count(c => c == "information/read"));
            tree = player.Run("tap Home_News(Clone)/closeButton", "wait 3", "tree");
            Assert.False(Shows(Block(tree, "Home"), "newsBadge"));

            // Home's next visit: read on the server too.
            tree = player.Run("tap MenuButton", "wait 5", Back, "wait 10", "tree");
            Assert.True(HasRoot(tree, "Home"), tree);
            Assert.False(Shows(Block(tree, "Home"), "newsBadge"));
        }

        // The titles' rules on the server: a title not held is neither set nor rewarded, and a bonus is taken once.
        [Theory]
        [InlineData("glory/set", "3", "0", false)]
        [InlineData("glory/set", "1", "2", true)]
        [InlineData("glory/get_bonus", "3", null, false)]
        [InlineData("glory/get_bonus", "1", null, true)]
        public void TitlesHeldAreSetAndRewardedOnce(string api, string item1, string item2, bool accepted)
        {
            using var http = new HttpClient();
            JsonNode Post(string name, Dictionary<string, string> form)
            {
                return JsonNode.Parse(http.PostAsync(_server.Endpoint + name, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
            }
            var uid = (string)Post("player/create", new Dictionary<string, string>())["data"]["uid"];
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"glories\":[1,2]}");
            var form = new Dictionary<string, string> { ["uid"] = uid, ["Item1"] = item1 };
            if (item2 != null) form["Item2"] = item2;
            Assert.Equal(accepted ? 1 : 0, (int)Post(api, form)["result"]);
            if (api == "glory/get_bonus" && accepted)
                Assert.Equal(1200, (int)Post(api, form)["error"]["error_status"]);
        }
    }
}
