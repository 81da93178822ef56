// The quests (Home → Quest) through the Player and the server stand-in: an area, a stage and a deck lead into QuestMain,
// whose menu retires midway; too little LP opens the code's recovery dialog, whose LP item lets the quest start;
// every wave played to the result; and the wave rules of QuestPlayController (the fever and talk gauges) and the result's rank-up in-process.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Quaritro.Quest;
using Quaritro.Quest.Main;
using Quaritro.Quest.Result;
using Xunit;

namespace Quaritro.Tests
{
    public class QuestTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public QuestTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // Five cards of five characters for the recommended deck, and two LP recovery items (800).
        const string Setup = "\"cards\":[1001,2001,3001,4001,7001],\"items\":{\"800\":2}";

        static readonly string[] ToDeck =
        {
            "tap QuestButton", "wait 15", "tap 0/AreaButton", "wait 15", "tap QuestStageSelect/QuestButton", "wait 15",
            "tap pbOrganizeAuto", "wait 10",
        };

        JsonObject Quest(PlayerProcess player) { return (JsonObject)HomeSetup.State(_server, player)["quest"]; }

        [Fact]
        public void AnAreaStageAndDeckStartTheQuestAndItsMenuRetiresMidway()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            var areas = player.Run("tap QuestButton", "wait 15", "tree");
            Assert.Contains("LpCost \"消費LP 3\"", HomeSetup.Block(areas, "0"));
            Assert.Contains("LpCost \"消費LP 5\"", HomeSetup.Block(areas, "1"));
            // The difficulty and category tabs, one tap each way: 夕 has no areas here, the events tab the event's one.
            var list = HomeSetup.Block(player.Run("tap 夕", "wait 3", "tree"), "QuestAreaSelect");
            Assert.Contains("tgThis [Toggle on]", HomeSetup.Block(list, "lbActive \"夕\"", true));
            Assert.DoesNotContain("AreaButton", list);
            Assert.Contains("LpCost \"消費LP 3\"", HomeSetup.Block(player.Run("tap 昼", "wait 3", "tree"), "0"));
            Assert.Equal(1, HomeSetup.Count(HomeSetup.Block(player.Run("tap イベント", "wait 3", "tree"), "ListController"), "AreaButton [Button]"));
            var mainTab = player.Run("tap メイン", "wait 3", "tree");
            Assert.Contains("LpCost \"消費LP 3\"", HomeSetup.Block(mainTab, "0"));
            Assert.DoesNotContain("[Button disabled]", HomeSetup.Block(mainTab, "ListController"));    // the battle area has no time limit
            var stages = HomeSetup.Block(player.Run("tap 0/AreaButton", "wait 15", "tree"), "TabController");
            Assert.Contains("LabelList0 \"駅前の広場\"", stages);
            Assert.Contains("LabelList0 \"商店街\"", stages);
            // The stage tabs, one tap each way: one on at a time.
            bool[] On(string tree) { return HomeSetup.Block(tree, "TabController").Split('\n').Where(l => l.Contains("TabObject(Clone)")).Select(l => l.Contains("[Toggle on]")).ToArray(); }
            Assert.Equal(new[] { false, true }, On(player.Run("tap TabObject(Clone)#2", "wait 3", "tree")));
            Assert.Equal(new[] { true, false }, On(player.Run("tap TabObject(Clone)", "wait 3", "tree")));

            // The recommended deck (deck/organize through its unnamed values) is saved as the quest's first deck.
            player.Run(ToDeck.Skip(4).ToArray());
            var deck = HomeSetup.State(_server, player)["decks"].AsArray().First(d => (string)d["deck_category"] == "quest" && (int)d["deck_number"] == 1);
            Assert.DoesNotContain(0, deck["members"].AsArray().Select(n => (int)n));

            var main = player.Run("tap QuestDeckSelect/QuestButton", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(main, "QuestMain"), main);
            Assert.Contains("buttonControllerLeft", HomeSetup.Block(main, "buttonGroupController"));
            var state = HomeSetup.State(_server, player);
            Assert.Equal(7, (int)state["lp"]);   // the quest's 3 LP paid
            Assert.Equal(101, (int)state["quest"]["playing"]);

            var alert = HomeSetup.Block(player.Run("tap optionButton", "wait 2", "tap optionMenuPopup(Clone)/retireButton", "wait 2", "tree"), "TitleAndMessageAlertPopup(Clone)");
            Assert.Contains("titleText \"リタイア\"", alert);
            var home = player.Run("tap はい", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(home, "Home"), home);
            state = HomeSetup.State(_server, player);
            Assert.Equal(0, (int)state["quest"]["playing"]);
            Assert.Equal(7, (int)state["lp"]);   // retiring gives no LP back
        }

        // Every wave to the end: a choice of the npc (two jewels), of a card (the fever and the talk gauge's first mark), whose talk is read
        // in StoryPrepare/StoryPlay before the quest goes on; the last wave in fever doubles its jewels; the result's experience and rewards.
        [Fact]
        public void EveryWavePlayedWithItsTalkEndsInTheResultWithTheExperienceAndRewardsKept()
        {
            using var player = HomeSetup.AtHome(_server, "\"exp\":50," + Setup);
            player.Run(ToDeck);
            var tree = player.Run("tap QuestDeckSelect/QuestButton", "wait 20", "tap buttonControllerLeft/buttonSelect", "wait 10", "tree");
            Assert.Contains("dropSumAnimationText \"2\"", tree);
            Assert.Contains("talkRateTextAnimation \"30\"", tree);
            Assert.Contains("turnTextAnimation \"2\"", tree);

            int from = _server.Log().Length;
            tree = player.Run("tap buttonControllerRight/buttonSelect", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StoryPrepare"), tree);
            Assert.Contains("story/quest_start", _server.Calls(from));
            // The talk's two lines read, the quest goes on where it was (the gauges replayed from the waves played).
            tree = player.Run("tap mask", "wait 10", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestMain"), tree);
            Assert.Contains("talkRateTextAnimation \"50\"", tree);
            Assert.Contains("dropSumAnimationText \"3\"", tree);
            Assert.Contains("turnTextAnimation \"1\"", tree);

            // The last wave, the last turn and the result: the rank's experience and the rank reached, each card's row.
            from = _server.Log().Length;
            tree = player.Run("tap buttonControllerLeft/buttonSelect", "wait 25", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestResultExp"), tree);
            Assert.Contains("quest/finish", _server.Calls(from));
            Assert.Contains("ExpIncrementLabel \"60\"", tree);
            Assert.Contains("levelText \"2\"", HomeSetup.Block(tree, "LevelGauge"));
            Assert.Equal(5, HomeSetup.Count(tree, "MemberObject(Clone)"));
            Assert.Contains("CardNameLabel \"はじまりの一枚\"", tree);
            // A tap: the bonds' rows; another: the rewards (the talk gauge, two missions cleared, the jewels).
            tree = player.Run("tap pbOverlay", "wait 5", "tree");
            Assert.Equal(5, HomeSetup.Count(tree, "ptKizunaGauge(Clone)"));
            Assert.Contains("CharaNameLabel \"キャラクター 1\"", tree);
            tree = HomeSetup.Block(player.Run("tap pbOverlay", "wait 10", "tree"), "ResultRewardController");
            Assert.Contains("talkRateTextAnimation \"95\"", tree);
            Assert.True(HomeSetup.Shows(tree, "DiamondList1") && !HomeSetup.Shows(tree, "DiamondList2"), tree);
            Assert.Contains("itemCountLabel \"応援ポイント +7\"", tree);

            var state = HomeSetup.State(_server, player);
            Assert.Equal(2, (int)state["rank"]);
            Assert.Equal(10, (int)state["exp"]);
            Assert.All(state["cards"].AsArray(), c => Assert.Equal(2, (int)c["card_level"]));
            Assert.Equal(7, HomeSetup.Item(state, 801));
            Assert.Equal(0, (int)state["quest"]["playing"]);
            Assert.Equal(1, (int)state["quest"]["clears"]["101"]);
            // The reward screen's tap goes back to the stage select; the area list counts the talk seen.
            tree = player.Run("tap ResultRewardController/TapImage", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestStageSelect"), tree);
            Assert.Contains("TalkLabel \"1/4\"", HomeSetup.Block(player.Run("tap backButton", "wait 15", "tree"), "0"));
        }

        // Too little LP: the recovery dialog with the LP item; one used (half the LP max) lets the quest start.
        [Fact]
        public void TooLittleLpOpensTheRecoveryDialogWhoseItemLetsTheQuestStart()
        {
            using var player = HomeSetup.AtHome(_server, "\"lp\":1," + Setup);
            player.Run(ToDeck);
            var dialog = HomeSetup.Block(player.Run("tap QuestDeckSelect/QuestButton", "wait 5", "tree"), "recoveryItemDialogPrefab(Clone)");
            Assert.Contains("titleLabel \"LP回復\"", dialog);
            Assert.Contains("LP回復ドリンク", dialog);
            var state = HomeSetup.State(_server, player);
            Assert.Equal(1, (int)state["lp"]);
            Assert.Equal(0, (int)state["quest"]["playing"]);

            var confirm = HomeSetup.Block(player.Run("tap pbUse", "wait 2", "tree"), "confirmDialogPrefab(Clone)");
            Assert.Contains("LPを50%回復しますか", confirm);
            Assert.Contains("vlPoint \"6/10\"", HomeSetup.Block(confirm, "lpGaugeAfter"));
            player.Run("tap ok", "wait 5");
            state = HomeSetup.State(_server, player);
            Assert.Equal(6, (int)state["lp"]);
            Assert.Equal(1, HomeSetup.Item(state, 800));
            var main = player.Run("tap QuestDeckSelect/QuestButton", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(main, "QuestMain"), main);
            Assert.Equal(3, (int)HomeSetup.State(_server, player)["lp"]);
        }

        // QuestPlayController's gauges: the fever gauge grows only outside fever and stays within 0-100;
        // in fever an npc's talk is raised by the fever rate (truncated), a card's is not; talk stays within 0-100.
        [Theory]
        [InlineData(30, 0, CharaType.card, 70)]
        [InlineData(30, 1, CharaType.npc, 30)]
        [InlineData(80, 0, CharaType.npc, 100)]
        public void FeverGaugeGrowsOutsideFeverOnlyUpTo100(int value, int feverWaveCount, CharaType type, int expected)
        {
            var play = Controller();
            Assert.Equal(expected, (int)Call(play, "GetFeverValue", value, feverWaveCount, type));
        }

        [Theory]
        [InlineData(10, CharaType.npc, false, 35)]
        [InlineData(10, CharaType.npc, true, 47)]
        [InlineData(10, CharaType.card, true, 30)]
        [InlineData(90, CharaType.npc, true, 100)]
        public void TalkGaugeRaisesAnNpcsTalkByTheFeverRate(int value, CharaType type, bool fever, int expected)
        {
            var play = Controller();
            Assert.Equal(expected, (int)Call(play, "GetTalkExprValue", value, type, fever));
        }

        // A controller holding a quest's scores as quest/play sends them: a card adds fever 40, talk 20; an npc fever 60, talk 25; fever rate 1.5.
        // Made without a scene (no Awake, nothing left running in the engine): the gauge sums read only these fields.
        static QuestPlayController Controller()
        {
            var play = (QuestPlayController)RuntimeHelpers.GetUninitializedObject(typeof(QuestPlayController));
            var scores = new Dictionary<CharaType, AddScoreInfo>
            {
                { CharaType.card, new AddScoreInfo { fever_value = 40, talk_exp = 20 } },
                { CharaType.npc, new AddScoreInfo { fever_value = 60, talk_exp = 25 } },
            };
            Set(play, "_dicWaveAddscore", scores);
            Set(play, "_npcFeverRate", 1.5f);
            return play;
        }

        static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }

    // The result's rank-up (RankUpEffectController.Init): the rank reached is before + add, and each bonus line shows only when it adds something.
    [Collection("Game")]
    public class QuestResultRuleTests
    {
        [Theory]
        [InlineData(1, 1, 0, 1, 0)]
        [InlineData(4, 2, 5, 0, 1)]
        public void TheRankUpShowsTheRankReachedAndOnlyTheBonusesGained(int before, int add, int lp, int friend, int key)
        {
            var go = new UnityEngine.GameObject("rankUp");
            var effect = go.AddComponent<RankUpEffectController>();
            UnityEngine.UI.Text Label(string field)
            {
                var text = new UnityEngine.GameObject(field).AddComponent<UnityEngine.UI.Text>();
                text.transform.SetParent(go.transform);
                Game.SetField(effect, field, text);
                return text;
            }
            var (rankBefore, rankAfter, lpText, keyText, friendText) = (Label("_rankBeforeText"), Label("_rankAfterText"), Label("_lpText"), Label("_storyKeyText"), Label("_friendText"));
            var keyIcon = go.AddComponent<UnityEngine.CanvasGroup>();
            Game.SetField(effect, "_keyIconCanvas", keyIcon);

            effect.Init(new RankUpInfo
            {
                is_rankup = true,
                rank = new RankInfo { before = before, add = add },
                rankup_bonus = new RankUpBonus { add_max_lp = lp, add_max_friend = friend, add_story_key = key },
            });
            Assert.Equal(before.ToString(), rankBefore.text);
            Assert.Equal((before + add).ToString(), rankAfter.text);
            Assert.Equal("最大LP +" + lp, lpText.text);
            Assert.Equal(new[] { lp > 0, friend > 0, key > 0 }, new[] { lpText.gameObject.activeSelf, friendText.gameObject.activeSelf, keyText.gameObject.activeSelf });
            Assert.Equal(key > 0 ? 1f : 0f, keyIcon.alpha);
            UnityEngine.Object.Destroy(go);
        }
    }
}
