// The stories (StorySelect, StoryPrepare, StoryPlay and the finish) through the Player and the server stand-in: a main story
// picked by its chapter and read to its end and the next opened with a key (then a character story with its own), the locked stories' release
// conditions, and a character story.
using System.Linq;
using Xunit;

namespace Quaritro.Tests
{
    public class StoryTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public StoryTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        const string Setup = "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000},\"card_limit\":100";

        // The story button of that title, with its marks.
        static string Story(string tree, string title) { return HomeSetup.Block(tree, "StoryName \"" + title + "\"", true); }

        // StoryPrepare's title is tapped away, then a tap a line of the scenario (four) reads it to its end and the finish returns to StorySelect.
        static string Play(PlayerProcess player)
        {
            var tree = player.Run("wait 15", "tap mask", "wait 10", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StoryPlay"), tree);
            return player.Run("tap StoryPlay", "wait 1", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 1", "tap StoryPlay", "wait 15", "tree");
        }

        [Fact]
        public void MainStoryPickedByItsChapterPlaysToItsEndAndShowsReadOnReturn()
        {
            using var player = HomeSetup.AtHome(_server, Setup.Replace("\"2\":3000", "\"2\":3000,\"31\":1,\"32\":1"));
            var tree = player.Run("tap StoryButton", "wait 10", "tree");
            Assert.Contains("ComingSoonLabel \"COMING SOON\"", tree);   // the second series waits for the first's first story
            tree = player.Run("tap SeasonBtn(Clone)", "wait 3", "tree");
            Assert.Contains("NameText \"第1章 はじまりの街\"", tree);
            Assert.Contains("NameText \"キャラクター2\"", tree);
            tree = player.Run("tap BeforeHalfChapterController", "wait 3", "tree");
            Assert.Contains("NewIcon", Story(tree, "出会いの朝"));
            Assert.Contains("LockIcon", Story(tree, "放課後の約束"));

            int from = _server.Log().Length;
            player.Run("tap 出会いの朝");
            tree = Play(player);
            Assert.True(HomeSetup.HasRoot(tree, "StorySelect"), tree);
            Assert.Contains("story/main_start", _server.Calls(from));
            Assert.Contains("/appli/story/main_0001.xml", string.Join("\n", _server.Log()));
            Assert.Contains("story/main_finish", _server.Calls(from));
            // Back on the route's stories: the story read has lost its new mark.
            Assert.DoesNotContain("NewIcon", Story(tree, "出会いの朝"));
            Assert.Contains("LockIcon", Story(tree, "放課後の約束"));

            // The next story opens with the key held: the popup counts it down, the server spends it and the story starts.
            tree = player.Run("tap 放課後の約束", "wait 3", "tree");
            var popup = HomeSetup.Block(tree, "pfUseKeyPopup(Clone)");
            Assert.Contains("itemCountBefore \"1\"", popup);
            Assert.Contains("itemCountAfter \"0\"", popup);
            from = _server.Log().Length;
            tree = player.Run("tap pfUseKeyPopup(Clone)/okButton", "wait 10", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "StoryPrepare"), tree);
            Assert.Equal(new[] { "story/main_open", "story/main_start" }, _server.Calls(from));
            Assert.Equal(0, HomeSetup.Item(HomeSetup.State(_server, player), 31));

            // The route read through, its character's second story opens with the character stories' key, starts and is read.
            Play(player);
            tree = player.Run("tap tabs1/button", "wait 3", "tap charaListController/charaButton(Clone)", "wait 3", "tap 雨宿り", "wait 3", "tree");
            popup = HomeSetup.Block(tree, "pfUseKeyPopup(Clone)");
            Assert.Contains("itemCountBefore \"1\"", popup);
            Assert.Contains("itemCountAfter \"0\"", popup);
            from = _server.Log().Length;
            player.Run("tap pfUseKeyPopup(Clone)/okButton");
            tree = Play(player);
            Assert.Equal(new[] { "story/roman_open", "story/roman_start", "story/roman_finish" }, _server.Calls(from).Where(c => c.StartsWith("story/roman")).ToArray());
            Assert.Equal(0, HomeSetup.Item(HomeSetup.State(_server, player), 32));
            Assert.DoesNotContain("LockIcon", Story(tree, "雨宿り"));
            Assert.DoesNotContain("NewIcon", Story(tree, "雨宿り"));
        }

        [Fact]
        public void LockedStoriesShowTheirReleaseConditions()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            var tree = player.Run("tap StoryButton", "wait 10", "tap SeasonBtn(Clone)", "wait 3", "tap AfterHalfChapterObject(Clone)", "wait 3", "tree");
            var popup = HomeSetup.Block(tree, "pfLatterHalfConditionPopup(Clone)");
            Assert.Contains("title \"後編の開放条件\"", popup);
            // The first half is still unread (its button leads there); the bond is reached with character 2's card held (cleared).
            var firstHalf = HomeSetup.Block(popup, "description \"第1章 はじまりの街の前編をすべて読む\"", true);
            Assert.Contains("button [Button]", firstHalf);
            Assert.DoesNotContain("clearedMark", firstHalf);
            var bond = HomeSetup.Block(popup, "description \"キャラクター2との親密度ランクを1にする\"", true);
            Assert.Contains("clearedMark", bond);
            Assert.DoesNotContain("button [Button]", bond);

            // The second story wants a key, and the player holds none: the shortage popup, and nothing is opened.
            int from = _server.Log().Length;
            tree = player.Run("tap pfLatterHalfConditionPopup(Clone)/closeButton", "wait 2", "tap BeforeHalfChapterController", "wait 3", "tap 放課後の約束", "wait 3", "tree");
            Assert.Contains("keyCount \"0\"", HomeSetup.Block(tree, "pfKeyShortagePopup(Clone)"));
            Assert.DoesNotContain("story/main_open", _server.Calls(from));
            Assert.DoesNotContain("story/main_start", _server.Calls(from));
        }

        [Fact]
        public void CharacterStoryPlaysToItsEndAndShowsReadOnReturn()
        {
            using var player = HomeSetup.AtHome(_server, Setup);
            var tree = player.Run("tap StoryButton", "wait 10", "tap tabs1/button", "wait 3", "tree");
            // A character's stories are offered while a card of the character is held (none of character 4).
            Assert.Contains("charaButton(Clone) [Button disabled]", HomeSetup.Block(tree, "Text0 \"4\"", true));
            tree = player.Run("tap charaListController/charaButton(Clone)", "wait 3", "tree");
            Assert.Contains("NewIcon", Story(tree, "ひみつの場所"));
            // A locked one shows its release conditions.
            tree = player.Run("tap 雨宿り", "wait 2", "tree");
            Assert.Contains("title \"キャラクターストーリーの開放条件\"", HomeSetup.Block(tree, "romanReleaseConditionPopup(Clone)"));
            player.Run("tap romanReleaseConditionPopup(Clone)/closeButton", "wait 2");

            int from = _server.Log().Length;
            player.Run("tap ひみつの場所");
            tree = Play(player);
            Assert.True(HomeSetup.HasRoot(tree, "StorySelect"), tree);
            Assert.Contains("story/roman_start", _server.Calls(from));
            Assert.Contains("story/roman_finish", _server.Calls(from));
            Assert.DoesNotContain("NewIcon", Story(tree, "ひみつの場所"));
            Assert.Contains("NewIcon", Story(tree, "はじめての歌"));
        }
    }
}
