// The quests (Home → Quest) through the Player and the server stand-in: an area, a stage and a deck lead into QuestMain,
// whose menu retires midway; too little LP opens the code's recovery dialog with the LP item held;
// and the wave rules of QuestPlayController (the fever and talk gauges) in-process.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Quaritro.Quest;
using Quaritro.Quest.Main;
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
            var stages = HomeSetup.Block(player.Run("tap 0/AreaButton", "wait 15", "tree"), "TabController");
            Assert.Contains("LabelList0 \"駅前の広場\"", stages);
            Assert.Contains("LabelList0 \"商店街\"", stages);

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

        [Fact]
        public void TooLittleLpOpensTheRecoveryDialogWithTheLpItemAndStartsNothing()
        {
            using var player = HomeSetup.AtHome(_server, "\"lp\":1," + Setup);
            player.Run(ToDeck);
            var dialog = HomeSetup.Block(player.Run("tap QuestDeckSelect/QuestButton", "wait 5", "tree"), "recoveryItemDialogPrefab(Clone)");
            Assert.Contains("titleLabel \"LP回復\"", dialog);
            Assert.Contains("LP回復ドリンク", dialog);
            var state = HomeSetup.State(_server, player);
            Assert.Equal(1, (int)state["lp"]);
            Assert.Equal(0, (int)state["quest"]["playing"]);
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
}
