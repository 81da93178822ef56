// The tower event (Home's banner → TowerEventTop, its ranking, a level's battle won) and the revival event (Home's revival button → RevivalList → its overview, its battle)
// through the Player and the server stand-in; and the rules they rest on through the client's code in-process.
using System.Linq;
using System.Text.Json.Nodes;
using LitJson;
using Quaritro.Fes;
using Xunit;

namespace Quaritro.Tests
{
    public class TowerTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public TowerTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        const string Cards = "\"cards\":[1001,2001,3001]";

        // Home's banner to the tower among the banners home/info sent: the first is the main view's, the others the sub view's.
        static string[] ToTower(PlayerProcess player)
        {
            var line = player.All.ToString().Split('\n').Last(l => l.Contains("ResponseParams") && l.Contains("\"banner_list\""));
            var banners = JsonNode.Parse(line.Substring(line.IndexOf('{')))["data"]["banner_list"].AsArray();
            int i = banners.Select(b => (string)b["url_scheme"]).ToList().FindIndex(u => u.EndsWith("name=TowerEventTop&id=10"));
            Assert.True(i >= 0, banners.ToJsonString());
            return new[] { "tap " + (i == 0 ? "BannerViewMain/carousel/itemContainer/0" : "BannerViewSub/carousel/itemContainer/" + (i - 1)) + "/BannerButton", "wait 15" };
        }

        static readonly string[] ToRevivalList = { "tap revivalEventButton/button", "wait 15" };

        [Fact]
        public void TheTowerShowsItsLevelsAndACleanedLevelsBonusPopupAndRefusesALockedOne()
        {
            using var player = HomeSetup.AtHome(_server, Cards + ",\"tower\":{\"clear_level\":2}");
            var top = player.Run(ToTower(player).Append("tree").ToArray());
            var levels = HomeSetup.Block(top, "floorLevelGrid");
            Assert.Equal(5, HomeSetup.Count(levels, "floorLevelPrototype(Clone)"));
            Assert.Contains("currentTitleText \"3階\"", levels);
            Assert.Contains("floorNumberText \"2\"", top);
            // The two levels cleared give their clear bonuses, in the bonus popup, once.
            var popup = HomeSetup.Block(top, "TowerEventBonusPopup(Clone)");
            Assert.Contains("upperMessageText \"2階をクリアしました！\"", popup);
            Assert.Equal(30, HomeSetup.Item(HomeSetup.State(_server, player), 951));
            // A level not yet released: its own message.
            Assert.Contains("messageText \"4階をクリアすると挑戦できます。\"", player.Run("tap popupCloseButton", "wait 3", "tap 5階", "wait 3", "tree"));
            Assert.Equal(2, (int)HomeSetup.State(_server, player)["tower"]["tower_bonus_levels"]);
        }

        // A level's battle won from the tower's deck select (the battle deck filled on the deck edit screen first, whose link skill
        // counts the squads read) clears it: the tower's next answer shows its clear bonus.
        [Fact]
        public void ALevelsBattleWonClearsItAndTheTowerGivesItsBonus()
        {
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,3001,4001,7001,8001],\"tower\":{\"clear_level\":2}");
            player.Run("tap CardButton", "wait 5", "tap DeckEditButton", "wait 5", "tap BattleDeckEditButton", "wait 5", "tap AutoDeckEditButton", "wait 3",
                "tap backButton", "wait 5", "tap backButton", "wait 5", "tap backButton", "wait 5");
            player.Run(ToTower(player).Concat(new[] { "tap popupCloseButton", "wait 3" }).ToArray());
            var deck = player.Run("tap 3階", "wait 10", "tree");
            Assert.True(HomeSetup.HasRoot(deck, "TowerEventBattleDeckSelect"), deck);
            Assert.Contains("stageLabel \"3\"", deck);
            Assert.Contains("successBalloonLabel \"勝てそう！\"", deck);
            int from = _server.Log().Length;
            var tree = player.Run("tap startButton", "wait 30", "tap tapCollider", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "BattleResult"), tree);
            Assert.Equal(new[] { "battle/play", "battle/finish" }, _server.Calls(from).Where(c => c.StartsWith("battle/")).ToArray());
            Assert.Equal(3, (int)HomeSetup.State(_server, player)["tower"]["clear_level"]);

            player.Restart();
            player.Run("wait 35", "tap tapScreenCollider", "wait 12");
            var top = player.Run(ToTower(player).Append("tree").ToArray());
            Assert.Contains("upperMessageText \"3階をクリアしました！\"", HomeSetup.Block(top, "TowerEventBonusPopup(Clone)"));
            Assert.Contains("currentTitleText \"4階\"", HomeSetup.Block(top, "floorLevelGrid"));
            Assert.Equal(60, HomeSetup.Item(HomeSetup.State(_server, player), 951));
        }

        [Fact]
        public void TheTowerRankingOpensWithItsDeckAndLevelPopups()
        {
            using var player = HomeSetup.AtHome(_server, Cards + ",\"tower\":{\"clear_level\":2,\"battle_deck\":[1,2,3]}");
            player.Run(ToTower(player).Concat(new[] { "tap popupCloseButton", "wait 3" }).ToArray());
            var ranking = HomeSetup.Block(player.Run("tap floorRankingButton", "wait 15", "tree"), "towerRankingController");
            Assert.Contains("rankingNumberText \"1位\"", ranking);
            Assert.Equal(1, HomeSetup.Count(ranking, "rankingCellPrototype(Clone)"));
            // The deck popup: the main squad's three cards.
            var deck = HomeSetup.Block(player.Run("tap deckDetailButton", "wait 3", "tree"), "cardGridList0");
            Assert.Equal(3, HomeSetup.Count(deck, "cardIconPrototype(Clone)"));
            // The level popup: one a level; a level not cleared shows nobody.
            var levels = player.Run("tap deckDetailPopup(Clone)/popupCloseButton", "wait 3", "tap levelListButton", "wait 3", "tree");
            Assert.Equal(5, HomeSetup.Count(HomeSetup.Block(levels, "levelPopupController(Clone)"), "levelCellPrototype(Clone)"));
            var third = HomeSetup.Block(player.Run("tap 3階", "wait 8", "tree"), "towerRankingController");
            Assert.Contains("levelButtonText \"3\"", third);
            Assert.Equal(0, HomeSetup.Count(third, "rankingCellPrototype(Clone)"));
        }

        // The battle deck filled on the deck edit screen (whose link skill counts the deck select's squads read), back Home.
        static readonly string[] FillBattleDeck =
        {
            "tap CardButton", "wait 5", "tap DeckEditButton", "wait 5", "tap BattleDeckEditButton", "wait 5", "tap AutoDeckEditButton", "wait 3",
            "tap backButton", "wait 5", "tap backButton", "wait 5", "tap backButton", "wait 5",
        };

        [Fact]
        public void ARevivalOpensFromTheListForItsCostIsPlayedAndItsPointBonusesAreTaken()
        {
            using var player = HomeSetup.AtHome(_server, "\"cards\":[1001,3001,4001,7001,8001],\"items\":{\"950\":2},\"tower\":{\"revival_points\":900}");
            player.Run(FillBattleDeck);
            var list = player.Run(ToRevivalList.Append("tree").ToArray());
            Assert.Contains("countText \"2\"", HomeSetup.Block(list, "costCountGrid"));
            // The point bonus list: the two reached are taken.
            var bonuses = HomeSetup.Block(player.Run("tap revivalListerView/layoutGroup/0/bonusListButton", "wait 5", "tree"), "bonusListPopup(Clone)");
            Assert.Contains("lbDescription \"星のかけら ×10\"", bonuses);
            var state = HomeSetup.State(_server, player);
            Assert.Equal(15, HomeSetup.Item(state, 951));
            Assert.Equal("[101,102]", state["tower"]["revival_bonuses"].ToJsonString());
            // The overview's confirm popup names the cost; yes opens the event and takes it.
            player.Run("tap bonusListPopup(Clone)/popupCloseButton", "wait 3", "tap revivalListerView/layoutGroup/0/bannerButton", "wait 15");
            var confirm = HomeSetup.Block(player.Run("tap reviveButton", "wait 3", "tree"), "revivePopup(Clone)");
            Assert.Contains("popupMessageText \"復刻チケットを1個使って、72時間イベントを開放しますか？\"", confirm);
            Assert.Contains("afterCountText \"1\"", confirm);
            var top = player.Run("tap revivePopup(Clone)/popupYesButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(top, "EventTop"), top);
            Assert.Contains("lbBonusLessPoint \"100pt\"", top);
            state = HomeSetup.State(_server, player);
            Assert.Equal(1, HomeSetup.Item(state, 950));
            Assert.True((bool)state["tower"]["revival_opened"]);

            // Its battle won: the revival's points pass the last bonus, taken from the list on the next start.
            int from = _server.Log().Length;
            var tree = player.Run("tap battleButton", "wait 15", "tap 0/pbThis", "wait 15", "tap fesStartButton", "wait 30", "tap tapCollider", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "BattleResult"), tree);
            Assert.Contains("battle/finish", _server.Calls(from));
            Assert.Equal(1020, (int)HomeSetup.State(_server, player)["tower"]["revival_points"]);
            player.Restart();
            player.Run("wait 35", "tap tapScreenCollider", "wait 12");
            player.Run(ToRevivalList.Concat(new[] { "tap revivalListerView/layoutGroup/0/bonusListButton", "wait 5" }).ToArray());
            state = HomeSetup.State(_server, player);
            Assert.Equal(35, HomeSetup.Item(state, 951));
            Assert.Equal("[101,102,103]", state["tower"]["revival_bonuses"].ToJsonString());

            // Open, its overview no longer offers to open it; its battle is played again from the quest areas' events, for no second ticket.
            var overview = player.Run("tap bonusListPopup(Clone)/popupCloseButton", "wait 3", "tap revivalListerView/layoutGroup/0/bannerButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(overview, "EventOverview") && !HomeSetup.Shows(overview, "reviveButton"), overview);
            player.Run("tap backButton", "wait 15", "tap backButton", "wait 15");
            tree = player.Run("tap QuestButton", "wait 15", "tap イベント", "wait 10", "tap 1/AreaButton", "wait 15",
                "tap QuestStageSelect/QuestButton", "wait 15", "tap 0/pbThis", "wait 15", "tap fesStartButton", "wait 30", "tap tapCollider", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "BattleResult"), tree);
            state = HomeSetup.State(_server, player);
            Assert.Equal(1140, (int)state["tower"]["revival_points"]);
            Assert.Equal(1, HomeSetup.Item(state, 950));
        }

        [Fact]
        public void ARevivalWithoutItsTicketIsRefused()
        {
            using var player = HomeSetup.AtHome(_server, Cards);
            player.Run(ToRevivalList.Concat(new[] { "tap revivalListerView/layoutGroup/0/bannerButton", "wait 15" }).ToArray());
            var tree = player.Run("tap reviveButton", "wait 3", "tree");
            Assert.Contains("復刻チケットが1個足りません。", tree);
            Assert.False(HomeSetup.Shows(tree, "revivePopup(Clone)"));
            Assert.False((bool)HomeSetup.State(_server, player)["tower"]["revival_opened"]);
        }

        // TowerEventPlayerData: the balloon a player on the tower gets and its side, from the server's display and crown types.
        [Theory]
        [InlineData("self", "top", "top", true)]
        [InlineData("self", "none", "self", true)]
        [InlineData("friend_top", "normal", "normal", true)]
        [InlineData("friend_under", "none", "normal", false)]
        public void ATowerPlayersBalloonFollowsItsDisplayAndCrownTypes(string display, string crown, string balloon, bool right)
        {
            var data = new TowerEventPlayerData { display_type = display, crown_type = crown };
            Assert.Equal(balloon, data.isBalloonImageTop ? "top" : data.isBalloonImageSelf ? "self" : data.isBalloonImageNormal ? "normal" : "none");
            Assert.Equal(right, data.isBalloonPositionRight);
        }

        // A revival event's answers name their fields revival_…; the DTOs read them into the ordinary ones.
        [Theory]
        [InlineData("fes_bonus_lists", "m_fes_point_bonus_id")]
        [InlineData("revival_fes_bonus_lists", "m_revival_fes_point_bonus_id")]
        public void ABonusListReadsTheOrdinaryAndTheRevivalNames(string lists, string id)
        {
            var dto = JsonMapper.ToObject<FesBonusDto>("{\"" + lists + "\":{\"point_bonus_list\":[{\"" + id + "\":101,\"need_point\":100,\"get_flag\":true}]}}");
            var bonus = Assert.Single(dto.fes_bonus_lists.point_bonus_list);
            Assert.Equal(101, bonus.fes_point_bonus_id);
            Assert.True(bonus.get_flag);
        }

        [Fact]
        public void ARevivalOverviewStandsForItsOriginalEvent()
        {
            var dto = JsonMapper.ToObject<FesOverviewDto>("{\"revival_fes_overview\":{\"m_revival_fes_id\":10,\"original_m_fes_id\":11}}");
            Assert.Equal(11, dto.fesOverviewData.fesId);
            Assert.Equal("/fes/11/banner.png", dto.fesOverviewData.bannerPath);
        }
    }
}
