// The running event through the Player and the server stand-in, from Home's banner: EventTop and EventOverview, the ranking with
// the player's points and the bonus lists, its encounter battle played (its points kept) or retired, its quest finished past a point bonus; and the rules they rest on, through the client's code with the server's master database:
// the next point bonus, the ranking band a rank falls in, the event's period.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.Fes;
using Quaritro.Model;
using UnityEngine;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class EventTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public EventTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        [Fact]
        public void TheBannerOpensTheEventTopItsOverviewAndItsBattle()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"fes_point\":150");
            int from = _server.Log().Length;
            var tree = player.Run("tap BannerButton", "wait 10", "tree");
            Assert.True(HasRoot(tree, "EventTop"), tree);
            // The player's points, those to the next bonus (500) and the rank; the end of the event; the encounter battle open past 100 points.
            Assert.Contains("lbTotalEventPoint \"150pt\"", tree);
            Assert.Contains("lbBonusLessPoint \"350pt\"", tree);
            Assert.Matches("lbCurrentRanking \"\\d+位\"", tree);
            Assert.Matches("lbEndDate \"\\d\\d/\\d\\d/\\d\\d\"", tree);
            Assert.True(Shows(tree, "battleButton"), tree);

            tree = player.Run("tap pbSummary", "wait 10", "tree");
            Assert.True(HasRoot(tree, "EventOverview"), tree);
            Assert.Contains("eventStoryLine \"春の祭典が始まった。クエストとバトルでポイントを集めよう。\"", tree);
            Assert.Equal(2, Count(Block(tree, "cardLayout"), "specifyCard(Clone)"));

            // Back on EventTop, the battle button opens the battle's friend select for the event's battle.
            tree = player.Run("tap backButton", "wait 10", "tap battleButton", "wait 10", "tree");
            Assert.True(HasRoot(tree, "BattleFriendSelect"), tree);
            Assert.Contains(_server.Calls(from), c => c.StartsWith("fes/overview"));
        }

        // The battle deck filled on the deck edit screen (whose link skill counts the deck select's squads read), back Home,
        // then the event's banner and its encounter battle: its helpers and its deck select.
        static readonly string[] ToEventBattle =
        {
            "tap CardButton", "wait 5", "tap DeckEditButton", "wait 5", "tap BattleDeckEditButton", "wait 5", "tap AutoDeckEditButton", "wait 3",
            "tap backButton", "wait 5", "tap backButton", "wait 5", "tap backButton", "wait 5",
            "tap BannerButton", "wait 15", "tap battleButton", "wait 15", "tap 0/pbThis", "wait 15",
        };

        const string BattleCards = "\"cards\":[1001,3001,4001,7001,8001],\"fes_point\":400";

        [Fact]
        public void TheEncounterBattlePlaysToItsFinishAndItsPointsShowOnTheEventTopAndRanking()
        {
            using var player = AtHome(_server, BattleCards);
            var deck = player.Run(ToEventBattle.Append("tree").ToArray());
            Assert.Contains("enemyNameLabel \"春の祭典の挑戦者\"", deck);
            Assert.Contains("resultExpectLabel \"勝てそう！\"", deck);
            int from = _server.Log().Length;
            var tree = player.Run("tap fesStartButton", "wait 30", "tap tapCollider", "wait 20", "tree");
            Assert.True(HasRoot(tree, "BattleResult"), tree);
            Assert.Equal(new[] { "battle/play", "battle/finish" }, _server.Calls(from).Where(c => c.StartsWith("battle/")).ToArray());
            var state = State(_server, player);
            Assert.Equal(4, (int)state["sp"]);
            // The result: the bonds, the points, the helper's friend request (declined), then the 500-point bonus reached (its 100 gems given).
            var popup = Block(player.Run("tap ExpResultController/tapScreen", "wait 3", "tap ExpResultController/tapScreen", "wait 5",
                "tap ResultRewardController/tapScreen", "wait 5", "tap pfFriendListConfirmPopup(Clone)/pbNo", "wait 5", "tree"), "bonusReceivePopup(Clone)");
            Assert.Contains("lbItemCount \"100個\"", popup);
            Assert.Equal(150, Item(state, 2));
            // The win's 150 event points on top of the 400, on the event's top the result goes back to; the encounter, fought, is no longer offered.
            tree = player.Run("tap bonusReceivePopup(Clone)/CloseButton", "wait 3", "tap ResultRewardController/tapScreen", "wait 5",
                "tap fesPointBonusController/canvasGroup", "wait 15", "tree");
            Assert.Contains("lbTotalEventPoint \"550pt\"", tree);
            Assert.False(Shows(tree, "battleButton"), tree);
            Assert.Contains("lbCurrentPoint \"獲得 550pt\"", player.Run("tap pbRanking", "wait 10", "tree"));
        }

        // The event's quest from EventTop played to its finish: its 80 points pass the 100-point bonus, whose 50 gems are given.
        [Fact]
        public void TheEventsQuestFinishedPastAPointBonusGivesItsReward()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001,4001,7001],\"fes_point\":80");
            Assert.Contains("lbGem \"50\"", player.Run("tap BannerButton", "wait 10", "tree"));
            var tree = player.Run("tap pbQuest", "wait 15", "tap QuestStageSelect/QuestButton", "wait 15", "tap pbOrganizeAuto", "wait 10",
                "tap QuestDeckSelect/QuestButton", "wait 20", "tap buttonControllerLeft/buttonSelect", "wait 10", "tap buttonControllerRight/buttonSelect", "wait 15",
                "tap mask", "wait 10", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 20", "tap buttonControllerLeft/buttonSelect", "wait 25", "tree");
            Assert.True(HasRoot(tree, "QuestResultExp"), tree);
            // 50 + the first clear's 5 + the bonus's 50, shown on the event's top (back from the stage select the result returns to).
            Assert.Equal(105, Item(State(_server, player), 2));
            tree = player.Run("tap pbOverlay", "wait 5", "tap pbOverlay", "wait 10", "tap ResultRewardController/TapImage", "wait 15",
                "tap backButton", "wait 10", "tap backButton", "wait 10", "tree");
            Assert.Contains("lbTotalEventPoint \"160pt\"", tree);
            Assert.Contains("lbGem \"105\"", tree);
        }

        [Fact]
        public void TheEncounterBattleRetiredFromItsDeckSelectIsOver()
        {
            using var player = AtHome(_server, BattleCards);
            player.Run(ToEventBattle);
            var alert = Block(player.Run("tap retireButton", "wait 2", "tree"), "TitleAndMessageAlertPopup(Clone)");
            Assert.Contains("バトルをリタイアしますか？", alert);
            int from = _server.Log().Length;
            var tree = player.Run("tap はい", "wait 15", "tree");
            Assert.Contains("battle/retire", _server.Calls(from));
            Assert.True(HasRoot(tree, "EventTop"), tree);
            Assert.False(Shows(tree, "battleButton"), tree);
            Assert.Equal(5, (int)State(_server, player)["sp"]);
        }

        [Fact]
        public void TheRankingShowsThePlayersPointsAndTheBonusListsAndNoBattleBeforeItsPoints()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001]");
            // No points yet: unranked, and the encounter battle is not open (no battle button).
            var tree = player.Run("tap BannerButton", "wait 10", "tree");
            Assert.Contains("lbTotalEventPoint \"0pt\"", tree);
            Assert.Contains("lbCurrentRanking \"ランク外\"", tree);
            Assert.False(Shows(tree, "battleButton"), tree);

            // Points kept on the server show on the ranking: the player's line first (the most points here).
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"fes_point\":900}");
            tree = player.Run("tap pbRanking", "wait 10", "tree");
            Assert.True(HasRoot(tree, "EventRanking"), tree);
            Assert.Contains("lbCurrentRanking \"現在 1位\"", tree);
            Assert.Contains("lbCurrentPoint \"獲得 900pt\"", tree);
            var first = Block(Block(tree, "rankingUserListController"), "0");
            Assert.Contains("lbPoint \"900pt\"", first);
            Assert.Contains("lbRanking \"1位\"", first);

            // The point bonuses: two reached of three; the ranking bonuses by band.
            tree = player.Run("tap tab(Clone)", "wait 5", "tree");
            var list = Block(tree, "pointBonusListController");
            Assert.Contains("lbRequirePoint \"1,000pt\"", list);
            Assert.Contains("lbDescription \"ジェム ×300\"", list);
            Assert.Equal(2, Count(list, "goAchievedLabel"));
            Assert.Equal(1, Count(list, "goUnachievedLabel"));
            tree = player.Run("tap ランキング報酬", "wait 5", "tree");
            list = Block(tree, "rankingBonusListController");
            Assert.Contains("lbRankingRange \"2位～10位\"", list);
            Assert.Contains("lbItemCount \"1000個\"", list);
            // Back to the ranking with one tap.
            Assert.Contains("lbPoint \"900pt\"", Block(player.Run("tap tab(Clone)#3", "wait 5", "tree"), "rankingUserListController"));
        }

        // ---- the rules, in-process ----

        // A player's master database from the server, where the client reads it, and the event cached as EventTop caches it.
        void LoadMaster()
        {
            HomeSetup.UseMasterDatabase(_server);
            ContentsDataManager.Instance.CurrentMFes = null;
            ContentsDataManager.Instance.CacheMFesDataIfNull(1);
        }

        [Theory]
        [InlineData(902, 500, 2, 100)]   // a bonus of the event: its points and its item
        [InlineData(999, 0, 0, 0)]       // an id the event has not: none
        public void TheNextPointBonusIsTheEventsBonusOfThatId(int id, int needPoint, int itemId, int count)
        {
            LoadMaster();
            var bonus = new FesTopDto.FesStatus.NextBonus { m_fes_point_bonus_id = id }.FesPointBonus;
            if (needPoint == 0) { Assert.Null(bonus); return; }
            Assert.Equal((needPoint, GiveType.item, itemId, count), (bonus.need_point, bonus.give_type, bonus.give_id, bonus.give_count));
        }

        [Theory]
        [InlineData(1, false)]    // above the band
        [InlineData(2, true)]     // its first rank
        [InlineData(10, true)]    // its last rank
        [InlineData(11, false)]   // below it
        [InlineData(0, false)]    // unranked
        public void ARankingBonusMarksTheBandTheRankFallsIn(int rank, bool target)
        {
            Assert.Equal(target, new FesBonusDto.FesBonusLists.RankingBonus { rank_min = 2, rank_max = 10 }.IsTarget(rank));
        }

        [Theory]
        [InlineData(60, true)]     // ends in a minute
        [InlineData(0, true)]      // ends now: the end is in the period
        [InlineData(-60, false)]   // ended a minute ago
        [InlineData(null, false)]  // no end date
        public void TheEventIsInItsPeriodUntilItsEnd(int? endInSeconds, bool inPeriod)
        {
            var now = new DateTime(2026, 12, 14, 12, 0, 0);
            ContentsDataManager.Instance.commonData.now_date = now;
            var info = new FesTopDto.FesInfo { play_end_date = endInSeconds.HasValue ? now.AddSeconds(endInSeconds.Value) : (DateTime?)null };
            Assert.Equal(inPeriod, info.IsInPeriod());
        }
    }
}
