// The card screens through the Player and the server stand-in: CharaMenu's buttons, the card list with the card detail
// (level up, protect, dress), the level-up list and the discard list, each from Home.
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class CardTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public CardTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        static JsonObject Card(JsonObject state, int mCardId) { return state["cards"].AsArray().Select(c => c.AsObject()).First(c => (int)c["m_card_id"] == mCardId); }

        // The names of the list's cells in their order (each cell shows its card's character).
        static string[] Names(string tree) { return tree.Split('\n').Where(l => l.TrimStart().StartsWith("nameLabel \"キャラクター")).Select(l => l.Trim()).ToArray(); }

        [Theory]
        [InlineData(false, new[] { "DeckEditButton", "DeckMenu", "TrainingBoardButton", "TreeCardList", "LimitBreakButton", "AwakeCardList",
            "CardListButton", "CardList", "pbDiscard", "CardDiscard", "pbLevelUp", "LevelUpCardList" })]
        [InlineData(true, new[] { "DeckEditButton", "DeckMenu", "TrainingBoardButton", "TreeCardList", "LimitBreakButton", "AwakeCardList",
            "CardListButton", "CardList", "pbDiscard", "CardDiscard", "pbLevelUp", "LevelUpCardList", "EvolveButton", "EvolveCardList" })]
        public void CharaMenuButtonsEachReachTheirScene(bool evolveLayout, string[] buttonsAndScenes)
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001],\"display_evolve\":" + (evolveLayout ? "true" : "false"));
            var tree = player.Run("tap CardButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "CharaMenu"), tree);
            // The layout the auth answer's is_display_evolve picks: the other one's buttons are hidden.
            Assert.True(Shows(tree, evolveLayout ? "root" : "rootOld"), tree);
            Assert.Equal(evolveLayout, Shows(tree, "EvolveButton"));
            for (int i = 0; i < buttonsAndScenes.Length; i += 2)
            {
                tree = player.Run("tap " + buttonsAndScenes[i], "wait 6", "tree");
                Assert.True(HasRoot(tree, buttonsAndScenes[i + 1]), buttonsAndScenes[i] + ":\n" + tree);
                Assert.False(HasRoot(tree, "CharaMenu"), tree);
                if (i + 2 == buttonsAndScenes.Length) break;
                tree = player.Run("tap NavigationController(Singleton)/backButton", "wait 5", "tree");
                Assert.True(HasRoot(tree, "CharaMenu"), "back from " + buttonsAndScenes[i + 1] + ":\n" + tree);
            }
        }

        [Fact]
        public void CardDetailLevelsUpProtectsAndChangesDressAndTheListShowsIt()
        {
            // An SSR with one limit break (its dress can change), an SR and an R; 2,000 coins (and the daily bonus's one).
            using var player = AtHome(_server, "\"cards\":[{\"m_card_id\":5001,\"limit_break\":1},1001,2001],\"items\":{\"1\":2000}");
            var tree = player.Run("tap CardButton", "wait 5", "tap CardListButton", "wait 6", "tree");
            Assert.Contains("CardCount \"3/100\"", tree);
            Assert.Equal(new[] { "nameLabel \"キャラクター2\"", "nameLabel \"キャラクター1\"", "nameLabel \"キャラクター2\"" }, Names(tree));

            // The detail of the list's first card (rarity, highest first): the SSR.
            tree = player.Run("tap 0/longTapButton", "wait 5", "tree");
            Assert.Contains("CharaNameLabel \"【星降る夜の舞台】キャラクター 2\"", tree);
            Assert.Contains("LevelLabel \"Lv.1/35\"", tree);
            Assert.Contains("ExpLabel \"EXP 0/100\"", tree);

            // Level up as far as the coins go: to 6 costs 100+200+300+400+500 = 1,500; to 7 would cost 2,100.
            tree = player.Run("tap DetailController(Clone)/pbLevelUp", "wait 4", "tap pfLevelUpPopup(Clone)/maxButton", "wait 1", "tree");
            Assert.Contains("cardLevelAfterText \"6\"", tree);
            Assert.Contains("pointBeforeText \"2,001\"", tree);
            Assert.Contains("pointAfterText \"501\"", tree);
            tree = player.Run("tap pfLevelUpPopup(Clone)/levelUpButton", "wait 6", "tree");
            Assert.DoesNotContain("pfLevelUpPopup(Clone)", tree);
            Assert.Contains("LevelLabel \"Lv.6/35\"", tree);

            // Protect, then switch to the limit-broken dress.
            Assert.False(Shows(Block(tree, "DetailController(Clone)"), "pbLockButtonImage"), tree);
            tree = player.Run("tap DetailController(Clone)/pbLock", "wait 3", "tap DetailController(Clone)/ImageSwitchButton", "wait 3", "tree");
            var detail = Block(tree, "DetailController(Clone)");
            Assert.True(Shows(detail, "badgeLock") && Shows(detail, "pbLockButtonImage") && !Shows(detail, "pbUnlockButtonIcon"), detail);

            // Closed, the list shows the new level and the lock.
            tree = player.Run("tap DetailController(Clone)/CloseButton", "wait 3", "tree");
            Assert.DoesNotContain("DetailController(Clone)", tree);
            var first = Block(tree, "0");
            Assert.Contains("levelLabel \"Lv.6\"", first);
            Assert.True(Shows(first, "protectIcon"), first);

            var state = State(_server, player);
            var ssr = Card(state, 5001);
            Assert.Equal(6, (int)ssr["card_level"]);
            Assert.True((bool)ssr["protect_flag"]);
            Assert.True((bool)ssr["display_limit_break_flag"]);
            Assert.Equal(501, Item(state, 1));
            Assert.Equal(1, (int)Card(state, 1001)["card_level"]);
        }

        [Fact]
        public void TheListSortsAndFiltersAsItsPopupChoosesAndTurnsAround()
        {
            using var player = AtHome(_server, "\"cards\":[2001,1001,3001]");
            var tree = player.Run("tap CardButton", "wait 5", "tap CardListButton", "wait 6", "tree");
            Assert.Contains("lbSortButton \"レア度\"", tree);
            Assert.Equal(new[] { "nameLabel \"キャラクター1\"", "nameLabel \"キャラクター3\"", "nameLabel \"キャラクター2\"" }, Names(tree));
            // By the date they came, the latest first; then the other way round.
            tree = player.Run("tap SortButton", "wait 2", "tap 入手日", "wait 1", "tap pfSortConditions(Clone)/pbClose", "wait 2", "tree");
            Assert.Contains("lbSortButton \"入手日\"", tree);
            Assert.Equal(new[] { "nameLabel \"キャラクター3\"", "nameLabel \"キャラクター1\"", "nameLabel \"キャラクター2\"" }, Names(tree));
            tree = player.Run("tap AscDescButton", "wait 2", "tree");
            Assert.Equal(new[] { "nameLabel \"キャラクター2\"", "nameLabel \"キャラクター1\"", "nameLabel \"キャラクター3\"" }, Names(tree));
            // Only the power (red) cards.
            tree = player.Run("tap SortButton", "wait 2", "tap 力属性", "wait 1", "tap pfSortConditions(Clone)/pbClose", "wait 2", "tree");
            Assert.Equal(new[] { "nameLabel \"キャラクター1\"" }, Names(tree));
            Assert.Contains("CardCount \"3/100\"", tree);
        }

        [Fact]
        public void LevelUpWithoutTheCoinsOrDressWithoutALimitBreakIsRefused()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"1\":50}");
            var tree = player.Run("tap CardButton", "wait 5", "tap CardListButton", "wait 6", "tap 0/longTapButton", "wait 5", "tree");
            // No limit break: no other dress to switch to.
            Assert.Contains("ImageSwitchButton [Button disabled]", tree);
            tree = player.Run("tap DetailController(Clone)/pbLevelUp", "wait 4", "tree");
            // Level 2 costs 100 coins; 51 are held.
            Assert.Contains("levelUpButton [Button disabled]", Block(tree, "pfLevelUpPopup(Clone)"));
            Assert.Contains("pointAfterText \"不足\"", tree);
            Assert.Contains("attentionText \"コインが49足りません。\"", tree);
            player.Run("tap pfLevelUpPopup(Clone)/levelUpButton", "wait 3");
            var state = State(_server, player);
            Assert.Equal(1, (int)Card(state, 1001)["card_level"]);
            Assert.Equal(51, Item(state, 1));
        }

        [Fact]
        public void TheLevelUpListLevelsACardUpToItsCapAndThenNoMore()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001],\"items\":{\"1\":5000}");
            var tree = player.Run("tap CardButton", "wait 5", "tap pbLevelUp", "wait 6", "tree");
            Assert.True(HasRoot(tree, "LevelUpCardList"), tree);
            // A tap on a card opens the level-up popup itself: the R, up to its cap (level 10 without a limit break) for 4,500 coins.
            tree = player.Run("tap 1/longTapButton", "wait 4", "tree");
            Assert.Contains("lbCardName \"【放課後の約束】\"", tree);
            tree = player.Run("tap pfLevelUpPopup(Clone)/maxButton", "wait 1", "tree");
            Assert.Contains("cardLevelAfterText \"10\"", tree);
            Assert.Contains("pointAfterText \"501\"", tree);
            tree = player.Run("tap pfLevelUpPopup(Clone)/levelUpButton", "wait 6", "tree");
            Assert.DoesNotContain("pfLevelUpPopup(Clone)", tree);
            Assert.Contains("levelLabel \"Lv.10\"", Block(tree, "1"));
            var state = State(_server, player);
            Assert.Equal(10, (int)Card(state, 2001)["card_level"]);
            Assert.Equal(501, Item(state, 1));

            // At its cap the card can't be chosen again.
            tree = player.Run("tap 1/longTapButton", "wait 4", "tree");
            Assert.DoesNotContain("pfLevelUpPopup(Clone)", tree);
        }

        [Fact]
        public void DiscardingTwoCardsTakesThemOffTheListButNotAProtectedOne()
        {
            // A protected SSR, an SR, an R and an N.
            using var player = AtHome(_server, "\"cards\":[{\"m_card_id\":5001,\"protected\":true},1001,2001,5002]");
            var tree = player.Run("tap CardButton", "wait 5", "tap pbDiscard", "wait 6", "tree");
            Assert.True(HasRoot(tree, "CardDiscard"), tree);
            Assert.Contains("lbCardStock \"4/100\"", tree);

            // The protected card (first by rarity) is not taken.
            tree = player.Run("tap 0/longTapButton", "wait 1", "tree");
            Assert.Contains("lbCardCount \"0\"", tree);
            Assert.Contains("pbDiscard [Button disabled]", tree);

            // The SR and the N: 300 + 50 medals.
            tree = player.Run("tap 1/longTapButton", "wait 1", "tap 3/longTapButton", "wait 1", "tree");
            Assert.Contains("lbCardCount \"2\"", tree);
            Assert.Contains("lbMedalToGet \"350\"", tree);
            tree = player.Run("tap CardDiscard/pbDiscard", "wait 3", "tree");
            Assert.Contains("lbMedalAfter \"350\"", tree);
            // An SR among them asks once more.
            tree = player.Run("tap pfCardDiscardConfirmPopup(Clone)/pbYes", "wait 2", "tree");
            Assert.Contains("SR以上のカードが含まれています。売却してもよろしいですか？", tree);
            tree = player.Run("tap はい", "wait 4", "tree");
            Assert.Contains("lbMedal \"350\"", Block(tree, "pfCardDiscardResultPopup(Clone)"));
            tree = player.Run("tap pfCardDiscardResultPopup(Clone)/pbOK", "wait 3", "tree");
            Assert.Contains("lbCardStock \"2/100\"", tree);
            Assert.Equal(new[] { "nameLabel \"キャラクター2\"", "nameLabel \"キャラクター2\"" }, Names(tree));

            var state = State(_server, player);
            Assert.Equal(new[] { 5001, 2001 }, state["cards"].AsArray().Select(c => (int)c["m_card_id"]).ToArray());
            Assert.Equal(350, Item(state, 201));
        }

        [Fact]
        public void ACardInADeckIsNotTakenForDiscarding()
        {
            // Five different cards and a second copy of the first: the quest deck's auto fill takes five, one stays out.
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001,7001,7002,1001]");
            player.Run("tap CardButton", "wait 5", "tap DeckEditButton", "wait 5", "tap QuestDeckEditButton", "wait 5", "tap AutoDeckEditButton", "wait 3",
                "tap backButton", "wait 5", "tap backButton", "wait 5", "tap pbDiscard", "wait 6");
            var tree = player.Run(Enumerable.Range(0, 6).Select(i => "tap " + i + "/longTapButton").Concat(new[] { "wait 1", "tree" }).ToArray());
            Assert.True(HasRoot(tree, "CardDiscard"), tree);
            Assert.Contains("lbCardCount \"1\"", tree);
        }
    }
}
