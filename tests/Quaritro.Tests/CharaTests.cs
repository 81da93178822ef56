// The character screens through the Player and the server stand-in, each from Home: Home's character (voices, the bond and
// its daily count, the bond as the quest deck edit shows it), the character list and detail (the home character), dress-up (a costume held, one not held); then the
// rules they rest on through the client's own code: the bond's rank-up bonuses and the costumes' ownership.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.CharaDressUp;
using Quaritro.CharaDressUp.Costume;
using Quaritro.Chara;
using Quaritro.Model;
using Quaritro.Quest.Result;
using UnityEngine;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class CharaTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public CharaTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        static readonly string[] Voices = { "charaComment \"おかえりなさい！\"", "charaComment \"今日もいっしょにがんばろうね。\"" };

        static int Count(string[] calls, string api) { return calls.Count(c => c == api); }

        [Fact]
        public void TouchingHomesCharacterPlaysAVoiceAndRaisesTheBondUntilTodaysCountIsUsed()
        {
            int start = _server.Log().Length;
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"items\":{\"2\":3000}");
            // Home's first visit of the day opens with the once-a-day greeting, and tells the server it has played.
            var tree = player.Tree();
            Assert.Contains("charaComment \"今日も来てくれたんだね！\"", tree);
            Assert.Equal(1, Count(_server.Calls(start), "chara/play_home_voice"));
            Assert.Contains("charaName \"キャラ1\"", tree);
            Assert.Contains("intimacyLevelText \"1\"", tree);
            Assert.Contains("[live2d] 01_1.moc", player.All.ToString());
            Assert.DoesNotContain("Not found available m_voice record.", player.All.ToString());

            // The first touch: a voice and 30 of the 50 to the next level; the second reaches level 2 and its bonus.
            int from = _server.Log().Length;
            tree = player.Run("tap touchObject", "wait 6", "tree");
            Assert.Contains(Voices, v => tree.Contains(v));
            Assert.Contains("intimacyLevelText \"1\"", tree);
            tree = player.Run("tap touchObject", "wait 6", "tree");
            Assert.Contains("intimacyLevelText \"2\"", tree);
            var popup = Block(tree, "kizunaRankUpPopup(Clone)");
            Assert.Contains("lbKizunaRank \"絆RANK2\"", popup);
            Assert.Contains("lbName \"キャラ1 「ジェム×10」\"", popup);
            player.Run("tap kizunaRankUpPopup(Clone)/pbClose", "wait 1");

            // The third touch takes the last of today's three; the fourth plays a voice and asks the server nothing.
            player.Run("tap touchObject", "wait 6");
            Assert.Equal(3, Count(_server.Calls(from), "chara/intimacy_home"));
            tree = player.Run("tap touchObject", "wait 6", "tree");
            Assert.Contains(Voices, v => tree.Contains(v));
            Assert.Equal(3, Count(_server.Calls(from), "chara/intimacy_home"));

            // Home's next visit: the bond and the bonus gems as the server keeps them, no greeting again, and still nothing left today.
            tree = player.Run("tap MenuButton", "wait 5", "tap NavigationController(Singleton)/backButton", "wait 10", "tree");
            Assert.True(HasRoot(tree, "Home"), tree);
            Assert.Contains(Voices, v => tree.Contains(v));
            Assert.Equal(0, Count(_server.Calls(from), "chara/play_home_voice"));
            Assert.Contains("intimacyLevelText \"2\"", tree);
            Assert.Contains("GemLabel \"3,010\"", tree);
            player.Run("tap touchObject", "wait 6");
            Assert.Equal(3, Count(_server.Calls(from), "chara/intimacy_home"));

            // The quest deck edit shows the bond Home shows on its character's card.
            tree = Scene(player.Run("tap CardButton", "wait 5", "tap DeckEditButton", "wait 5", "tap QuestDeckEditButton", "wait 5", "tap AutoDeckEditButton", "wait 3", "tree"), "QuestDeckEdit");
            Assert.Contains("lbKizunaRank \"2\"", tree.Split("CardObject(Clone)").First(c => c.Contains("nameLabel \"キャラクター1\"")));
        }

        [Fact]
        public void TheListsCharacterSetAsHomeCharacterShowsAtHomeAndOneNotHeldIsRefused()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001]");
            var tree = player.Run("tap MenuButton", "wait 5", "tap CharaButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "CharaList"), tree);
            Assert.Equal(new[] { "lbName \"キャラクター 1\"", "lbName \"キャラクター 2\"", "lbName \"キャラクター 3\"" },
                tree.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("lbName")).ToArray());
            Assert.True(Shows(Block(tree, "lbName \"キャラクター 1\"", true), "goHomeChara"), tree);

            tree = player.Run("tap キャラクター 2", "wait 8", "tree");
            Assert.True(HasRoot(tree, "CharaDetail"), tree);
            Assert.Contains("lbFullNameMenu \"キャラクター 2\"", tree);
            Assert.True(Shows(tree, "pbSetHomeChara") && !Shows(tree, "pbUnsetHomeChara"), tree);
            // The character shown, picked again from the list, stays and can be set.
            player.Run("tap pbCharaList", "wait 3", "tap キャラクター2", "wait 5");
            tree = player.Run("tap pbSetHomeChara", "wait 3", "tree");
            Assert.True(Shows(tree, "pbUnsetHomeChara") && !Shows(tree, "pbSetHomeChara"), tree);

            // Back at Home: home/info's home character, with its own costume's model.
            int mark = player.All.Length;
            tree = player.Run("tap NavigationController(Singleton)/backButton", "wait 10", "tree");
            Assert.True(HasRoot(tree, "Home"), tree);
            Assert.Contains("charaName \"キャラ2\"", tree);
            Assert.Contains("[live2d] 02_802.moc", player.All.ToString().Substring(mark));

            // Character 4 (no card of it held), past character 3 in the detail: the server refuses and the client alerts.
            tree = player.Run("tap pbCharaDetail", "wait 8", "tap arrowRight", "wait 5", "tap arrowRight", "wait 5", "tree");
            Assert.Contains("lbFullNameMenu \"キャラクター 4\"", tree);
            tree = player.Run("tap pbSetHomeChara", "wait 3", "tree");
            Assert.Contains("titleText \"通信エラー\"", Block(tree, "TitleAndMessageAlertPopup(Clone)"));
            Assert.Equal(2, (int)State(_server, player)["home_chara"]["m_chara_id"]);
        }

        [Fact]
        public void ACostumePutOnShowsOnTheDetailsNextVisitAndOneNotHeldCannotBe()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001,3001],\"costumes\":[811]");
            var tree = player.Run("tap pbCharaDetail", "wait 8", "tap pbChangeClothes", "wait 8", "tree");
            Assert.True(HasRoot(tree, "CharaDressUp"), tree);
            Assert.True(Shows(Block(tree, "nameText \"いつもの服\"", true), "homeSettingGO"), tree);
            Assert.True(Shows(Block(tree, "nameText \"晴れ着\"", true), "lockIconGO"), tree);
            Assert.False(Shows(Block(tree, "nameText \"夏の制服\"", true), "lockIconGO"), tree);

            int mark = player.All.Length;
            tree = player.Run("tap 夏の制服", "wait 5", "tree");
            Assert.True(Shows(Block(tree, "nameText \"夏の制服\"", true), "homeSettingGO"), tree);
            Assert.False(Shows(Block(tree, "nameText \"いつもの服\"", true), "homeSettingGO"), tree);
            Assert.Contains("[live2d] 01_811.moc", player.All.ToString().Substring(mark));

            // Not held: the code's own alert names the card whose training board gives it, and nothing is sent.
            int from = _server.Log().Length;
            tree = player.Run("tap 晴れ着", "wait 3", "tree");
            var alert = Block(tree, "TitleAndMessageAlertPopup(Clone)");
            Assert.Contains("titleText \"未入手\"", alert);
            Assert.Contains("messageText \"この衣装はSR【晴れ着の約束】キャラクター1のトレーニングボードで入手できます。\"", alert);
            Assert.DoesNotContain("dress/edit", _server.Calls(from));
            Assert.Equal(811, (int)State(_server, player)["home_chara"]["m_costume_id"]);

            // The detail's next visit from Home reads the costume from the server.
            player.Run("tap 閉じる", "wait 2", "tap NavigationController(Singleton)/backButton", "wait 8",
                "tap NavigationController(Singleton)/backButton", "wait 10");
            mark = player.All.Length;
            tree = player.Run("tap pbCharaDetail", "wait 8", "tree");
            Assert.True(HasRoot(tree, "CharaDetail"), tree);
            Assert.Contains("chara/detail", _server.Calls(from));
            Assert.Contains("[live2d] 01_811.moc", player.All.ToString().Substring(mark));
        }
    }

    // The rules under the character screens, through the client's own code with the master database the server stand-in hands out.
    [Collection("Game")]
    public class CharaRuleTests : IClassFixture<GameServerFixture>
    {
        public CharaRuleTests(GameServerFixture server)
        {
            HomeSetup.UseMasterDatabase(server);
        }

        // A bond's change unlocks the bonuses of the levels above before up to after (the rank-up popup shows only then).
        [Theory]
        [InlineData(1, 1, false)]
        [InlineData(1, 2, true)]
        public void ARankUpUnlocksTheBonusesOfTheLevelsReached(int before, int after, bool unlocked)
        {
            var intimacy = new ResultInfo.Intimacy { m_chara_id = 1, intimacy = new ResultInfo.Intimacy.IntimacyRank { before = before, after = after, max = 10 } };
            Assert.Equal(unlocked, KizunaRankUpPopup.HasUnlockedBonuses(new List<ResultInfo.Intimacy> { intimacy }));
        }

        // The list holds the character's master costumes, each held when the server's list names it (one it names that the master
        // lacks is left out); one not held names its card when a training board gives it, and no card otherwise.
        [Fact]
        public void TheCostumeListMarksTheHeldOnesAndTheCardThatGivesAnother()
        {
            var dress = new DressDto { costume = new[] { 1, 811, 899 }.Select(id => new CostumeItemCell.CostumeDto { m_costume_id = id, read_flag = true }).ToList() };
            var list = dress.GetCharaCostumeList(1);
            Assert.Equal(new[] { 1, 811, 812 }, list.Select(c => c.m_costume_id));
            Assert.Equal(new[] { true, true, false }, list.Select(c => c.isAcquired));
            Assert.Equal("晴れ着の約束", list[2].SourceCardData.card_name);
            Assert.Null(list[1].SourceCardData.card_name);
        }
    }
}
