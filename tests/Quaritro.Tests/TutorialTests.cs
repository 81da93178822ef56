// The tutorial through the Player and the server stand-in: a new player's first launch from Boot through every step to Home,
// the step each start resumes at.
using System.Linq;
using Xunit;

namespace Quaritro.Tests
{
    public class TutorialTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public TutorialTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        int Step(PlayerProcess player) { return (int)HomeSetup.State(_server, player)["tutorial_step"]; }

        // What the tutorial's view lifts above its overlay (the object it guides to).
        static string Lifted(string tree) { return HomeSetup.Block(tree, "LiftUpContainer"); }

        static string Message(string tree) { return HomeSetup.Block(tree, "TutorialMessage(Clone)"); }

        // A player registered and agreed, its tutorial set to a step as the earlier steps leave it (the two draws' five cards,
        // the routine quest's stones and key), started again and past Top's tap (and the day's login bonus, on the way to Home).
        PlayerProcess At(int step)
        {
            var player = new PlayerProcess(_server);
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14");
            _server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"tutorial_step\":" + step + ",\"cards\":[1001,2001,3001,4004,6],\"items\":{\"301\":3,\"302\":1,\"31\":1}}");
            player.Restart();
            var tree = player.Run("wait 20", "tap OK", "wait 15", "tap tapScreenCollider", "wait 12", "tree");
            if (HomeSetup.HasRoot(tree, "LoginBonus")) player.Run("tap dailyBonusPrefab(Clone)/tapScreenCollider", "wait 12");
            return player;
        }

        static string[] Taps(string name, int count, int seconds = 1)
        {
            return Enumerable.Repeat(new[] { "tap " + name, "wait " + seconds }, count).SelectMany(c => c).ToArray();
        }

        // A story read in StoryPrepare and StoryPlay (a tap a line), back to StorySelect.
        static readonly string[] Read = { "tap mask", "wait 10", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 1", "tap StoryPlay" };

        [Fact]
        public void ANewPlayersTutorialRunsFromNamingThroughEveryStepToHome()
        {
            using var player = new PlayerProcess(_server);
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14", "tap はじめから", "wait 3",
                "type userNameInput たろう", "tap executeButton", "wait 1", "tap confirmPopup(Clone)/okButton", "wait 15", "tap screenCollider", "wait 4");
            // FirstGacha: the free draw's four cards, then its result's END, guided.
            player.Run(Taps("screenCollider", 4, 3));
            Assert.Contains("EndButton [Button]", Lifted(player.Run("wait 6", "tree")));
            Assert.Equal(20, Step(player));

            // PrologueStart_1_2_3: StorySelect guides to the first story; read, it goes on to the friend draw.
            var tree = player.Run("tap LiftUpContainer/EndButton", "wait 15", "tap OK", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StorySelect"), tree);
            Assert.Contains("StoryName \"出会いの朝\"", Lifted(tree));
            player.Run("tap LiftUpContainer/storyButton(Clone)", "wait 15");
            tree = player.Run(Read.Concat(new[] { "wait 15", "tree" }).ToArray());
            Assert.True(HomeSetup.HasRoot(tree, "GachaTop"), tree);
            Assert.Contains("messageText \"次はフレンドガチャを引いてみましょう。\"", Message(tree));
            Assert.Equal(25, Step(player));

            // FriendGacha: the point tab, its single draw and Yes, guided; the draw gives the tutorial's card.
            player.Run(Taps("tapScreenTrigger", 5));
            Assert.Contains("OneButton [Button]", Lifted(player.Run("tap LiftUpContainer/inactiveButton", "wait 2", "tree")));
            player.Run("tap LiftUpContainer/OneButton", "wait 2", "tap LiftUpContainer/YesButton", "wait 15", "tap screenCollider", "wait 4", "tap screenCollider", "wait 9");
            Assert.Contains(6, HomeSetup.State(_server, player)["cards"].AsArray().Select(c => (int)c["m_card_id"]));
            Assert.Equal(30, Step(player));

            // PrologueStart_4_5: the result's END and its message lead to the next prologue story; read, the tutorial goes Home.
            Assert.Contains("StoryName \"出会いの朝\"", Lifted(player.Run("tap LiftUpContainer/EndButton", "wait 2", "tap tapScreenTrigger", "wait 20", "tree")));
            player.Run("tap LiftUpContainer/storyButton(Clone)", "wait 15");
            player.Run(Read.Concat(new[] { "wait 20", "tap dailyBonusPrefab(Clone)/tapScreenCollider", "wait 12" }).ToArray());
            tree = player.Run(Taps("tapScreenTrigger", 3).Concat(new[] { "wait 2", "tree" }).ToArray());
            Assert.Equal(40, Step(player));

            // RoutineSetting: Home's quest button, the area, the stage and the recommended deck, guided into the routine quest.
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.Contains("QuestButton [Button]", Lifted(tree));
            tree = player.Run("tap LiftUpContainer/QuestButton", "wait 15", "tap LiftUpContainer/AreaButton", "wait 15", "tap LiftUpContainer/QuestButton", "wait 15",
                "tap tapScreenTrigger", "wait 2", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestDeckSelect"), tree);
            Assert.Contains("QuestButton [Button]", Lifted(tree));
            tree = player.Run("tap LiftUpContainer/QuestButton", "wait 20", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestMain"), tree);
            Assert.Contains("messageText \"クエストでは進む道を選んで進みます。\"", Message(tree));
            Assert.Equal(50, Step(player));

            // RoutinePlay: the quest's own tutorial (its messages, the slide and the tap guides), its waves with the talk read between,
            // the result and its messages, then Home guides to the cards.
            player.Run("tap tapScreenTrigger", "wait 1", "tap tapScreenTrigger", "wait 3", "tap screenCollider", "wait 3", "tap screenCollider", "wait 3", "tap tapScreenTrigger", "wait 3",
                "tap buttonControllerLeft/buttonSelect", "wait 10", "tap buttonControllerRight/buttonSelect", "wait 15");
            tree = player.Run("tap mask", "wait 10", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 20", "tap buttonControllerLeft/buttonSelect", "wait 25", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "QuestResultExp"), tree);
            tree = player.Run("tap pbOverlay", "wait 5", "tap pbOverlay", "wait 10", "tap ResultRewardController/TapImage", "wait 3", "tree");
            Assert.Contains("messageText \"クエストクリアです！\"", Message(tree));
            tree = player.Run(Taps("tapScreenTrigger", 4).Concat(new[] { "wait 14", "tree" }).ToArray());
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.Contains("CardButton [Button]", Lifted(tree));
            Assert.Equal(51, Step(player));

            // CardTree1 and CardTree2: the tutorial's card's board, a node each with the quest's stones; then Home guides to the stories.
            tree = player.Run("tap LiftUpContainer/CardButton", "wait 12", "tap TrainingBoardButton", "wait 12", "tap 3/longTapButton", "wait 12", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "CardTree"), tree);
            Assert.Contains("育成ボードのマスを開くとカードが強くなります。", Message(tree));
            player.Run("tap tapScreenTrigger", "wait 3", "tap Node1", "wait 3", "tap ReleaseByStone", "wait 6");
            Assert.Equal(60, Step(player));
            player.Run("tap tapScreenTrigger", "wait 3", "tap Node2", "wait 3", "tap ReleaseByStone", "wait 10");
            tree = player.Run(Taps("tapScreenTrigger", 3).Concat(new[] { "wait 14", "tree" }).ToArray());
            var state = HomeSetup.State(_server, player);
            Assert.Equal(61, (int)state["tutorial_step"]);
            Assert.Equal("1,2", (string)state["cards"].AsArray().First(c => (int)c["m_card_id"] == 6)["opened_node_id_list"]);
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.Contains("StoryButton [Button]", Lifted(tree));

            // CharaStorySelect: the second series, its first chapter and its first story, opened with the quest's key.
            tree = player.Run(new[] { "tap LiftUpContainer/StoryButton", "wait 15" }.Concat(Taps("tapScreenTrigger", 3)).Concat(new[] { "wait 2", "tree" }).ToArray());
            Assert.Contains("SeasonBtn(Clone) [Button]", Lifted(tree));
            Assert.Contains("BeforeHalfChapterController [Button]", Lifted(player.Run("tap LiftUpContainer/SeasonBtn(Clone)", "wait 3", "tree")));
            Assert.Contains("StoryName \"海辺の風\"", player.Run("tap LiftUpContainer/BeforeHalfChapterController", "wait 3", "tree"));
            Assert.Contains("okButton [Button]", Lifted(player.Run("tap storyButton(Clone)", "wait 3", "tree")));
            tree = player.Run("tap LiftUpContainer/okButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StoryPrepare"), tree);
            state = HomeSetup.State(_server, player);
            Assert.Equal(70, (int)state["tutorial_step"]);
            Assert.Equal(0, HomeSetup.Item(state, 31));

            // CharaStoryPlay: the story read, the summary, then the menu's Home button.
            tree = player.Run(Read.Concat(new[] { "wait 15" }).Concat(Taps("tapScreenTrigger", 4)).Concat(new[] { "wait 2", "tree" }).ToArray());
            Assert.True(HomeSetup.HasRoot(tree, "StorySelect"), tree);
            Assert.Contains("OpenButton [Button]", Lifted(tree));
            tree = player.Run("tap LiftUpContainer/OpenButton", "wait 3", "tap LiftUpContainer/HomeButton", "wait 15", "tree");
            Assert.Equal(71, Step(player));

            // BeginnerMission: Home's mission button, the beginner list (a finished mission taken as it is read), the guide and its popup.
            Assert.Contains("MissionButton [Button]", Lifted(tree));
            tree = player.Run("tap LiftUpContainer/MissionButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "MissionList"), tree);
            Assert.Contains("titleText \"ビギナーミッション\"", tree);
            Assert.Contains("ミッションを達成すると報酬がもらえます。", Message(tree));
            tree = player.Run(new[] { "tap tapScreenTrigger", "wait 5" }.Concat(Taps("tapScreenTrigger", 3)).Concat(new[] { "wait 2", "tree" }).ToArray());
            Assert.Contains("lbCount \"1/4\"", Lifted(tree));
            tree = player.Run("tap pfTutorialPopup(Clone)/closeButton", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "Top"), tree);
            state = HomeSetup.State(_server, player);
            Assert.Equal(0, (int)state["tutorial_step"]);
            Assert.Contains(3, state["missions_received"].AsArray().Select(n => (int)n));

            // Finished: Home with no guide, and a second start goes Top → Home.
            tree = player.Run("tap tapScreenCollider", "wait 15", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "Home"), tree);
            Assert.False(HomeSetup.Shows(tree, "TutorialFocus(Clone)"), tree);
            player.Restart();
            Assert.True(HomeSetup.HasRoot(player.Run("wait 35", "tree"), "Top"));
            Assert.True(HomeSetup.HasRoot(player.Run("tap tapScreenCollider", "wait 15", "tree"), "Home"));
        }

        // A start in the middle of the tutorial: Top's tap goes by the step to its screen, and Home guides to the step's button.
        [Theory]
        [InlineData(10, "GachaPlay", null)]
        [InlineData(20, "StorySelect", "storyButton(Clone)")]
        [InlineData(25, "GachaTop", null)]
        [InlineData(40, "Home", "TutorialMessage(Clone)")]
        [InlineData(50, "Home", "QuestButton")]
        [InlineData(51, "Home", "CardButton")]
        [InlineData(61, "Home", "StoryButton")]
        [InlineData(71, "Home", "MissionButton")]
        public void AStartResumesTheTutorialAtItsStepsScreen(int step, string scene, string guided)
        {
            using var player = At(step);
            var tree = player.Run("wait 3", "tree");
            Assert.True(HomeSetup.HasRoot(tree, scene), tree);
            // In the tutorial's view: the object lifted to be tapped (RoutineSetting's Home first tells of the quest in a message).
            if (guided != null) Assert.True(HomeSetup.Shows(HomeSetup.Block(tree, "Tutorial"), guided), tree);
        }
    }
}
