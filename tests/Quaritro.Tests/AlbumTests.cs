// The albums through the Player and the server stand-in, each from Home: the card, illustration and voice albums under the
// character detail (Home's character button), the movie album under Menu; and the rule that makes a voice playable or locked.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Quaritro.Album;
using Quaritro.Album.Voice;
using Quaritro.Home;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class AlbumTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public AlbumTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        [Fact]
        public void CardAlbumShowsTheCharactersCardsOpensAnOwnedOneAndLeavesTheOthersEmpty()
        {
            // Character 1's cards: 1001 (SR, two copies, one limit broken twice) and 8101 (R) held, 8102 (SSR) not.
            using var player = AtHome(_server, "\"cards\":[1001,{\"m_card_id\":1001,\"limit_break\":2},8101,2001]");
            var tree = player.Run("tap pbCharaDetail", "wait 10", "tap pbCardAlbum", "wait 8", "tree");
            Assert.True(HasRoot(tree, "AlbumCard"), tree);
            // Every card of the character in the master rows has a cell; those not held (8102 among them) are empty slots.
            var cells = Block(Block(tree, "AlbumCard"), "Content");
            int all = int.Parse(Regex.Match(tree, "cardCount \"2/(\\d+)\"").Groups[1].Value);
            Assert.True(all >= 3, tree);
            Assert.Equal(2, Count(cells, "nameLabel \"キャラクター1\""));
            Assert.Equal(all - 2, Count(cells, "nameLabel \"\""));
            // By rarity, lowest first: the R, the SR (its most limit-broken copy: two marks), then a card not held.
            Assert.True(Shows(Block(cells, "0"), "nameLabel \"キャラクター1\"") && Count(Block(cells, "1"), "awakeMark(Clone)") == 2, cells);
            Assert.True(Shows(Block(cells, "2"), "nameLabel \"\""), cells);

            // The empty slot opens nothing; a held card opens its detail at its full growth.
            tree = player.Run("tap 2/longTapButton", "wait 3", "tree");
            Assert.False(Shows(tree, "detailController(Clone)"), tree);
            tree = player.Run("tap 0/longTapButton", "wait 5", "tree");
            Assert.Contains("CharaNameLabel \"【木漏れ日の散歩道】キャラクター 1\"", tree);
            Assert.Contains("LevelLabel \"Lv.30/30\"", tree);
        }

        [Fact]
        public void IllustAlbumShowsTheHeldIllustrationsAndOpensOneAndAnotherCharacterHasNone()
        {
            using var player = AtHome(_server, "\"cards\":[1001,2001],\"illusts\":[501,502]");
            var tree = player.Run("tap pbCharaDetail", "wait 10", "tap pbIllustAlbum", "wait 8", "tree");
            Assert.True(HasRoot(tree, "AlbumIllust"), tree);
            Assert.Contains("nameLabel \"はじまりの朝\"", tree);
            Assert.Contains("nameLabel \"夕暮れの約束\"", tree);
            Assert.DoesNotContain("星空の下で", tree);
            Assert.Equal(2, Count(tree, "newReleaseIcon"));

            // A tap loads the full illustration and shows it enlarged; the cell's new mark goes; a tap on the picture closes it.
            int from = _server.Log().Length;
            tree = player.Run("tap はじまりの朝", "wait 3", "tree");
            Assert.True(Shows(tree, "expandedIllustPrefab(Clone)"), tree);
            Assert.Contains(_server.Log().Skip(from), l => l.Contains("download /appli/img/bg/body/illust_501.png"));
            Assert.Equal(1, Count(tree, "newReleaseIcon"));
            tree = player.Run("tap ClickImage", "wait 2", "tree");
            Assert.False(Shows(tree, "expandedIllustPrefab(Clone)"), tree);

            // Back to the detail, on to character 2, who has no illustration: the album says so and lists none.
            tree = player.Run("tap NavigationController(Singleton)/backButton", "wait 5", "tap arrowRight", "wait 8", "tap pbIllustAlbum", "wait 8", "tree");
            Assert.True(HasRoot(tree, "AlbumIllust"), tree);
            Assert.True(Shows(tree, "noItemText"), tree);
            Assert.DoesNotContain("nameLabel", Block(tree, "AlbumIllust"));
        }

        // The voice cell that shows the title.
        static string Cell(string tree, string title) { return Block(tree, "nameLabel \"" + title + "\"", holder: true); }

        [Fact]
        public void VoiceAlbumPlaysAHeldVoiceAndALockedOneTellsHowItIsReleased()
        {
            // Character 1's voices: 501 (every player's), 502 (bond rank 3, not held), 503 (held).
            using var player = AtHome(_server, "\"cards\":[1001],\"voices\":[503]");
            var tree = player.Run("tap pbCharaDetail", "wait 10", "tap pbVoice", "wait 10", "tree");
            Assert.True(HasRoot(tree, "AlbumVoice"), tree);
            Assert.False(Shows(Cell(tree, "おはよう"), "lockIcon"), tree);
            Assert.True(Shows(Cell(tree, "ないしょの話"), "lockIcon"), tree);
            Assert.True(Shows(Cell(tree, "特別なひとこと"), "newReleaseIcon") && !Shows(Cell(tree, "特別なひとこと"), "lockIcon"), tree);

            // A held voice plays: the character says its line.
            tree = player.Run("tap 特別なひとこと", "wait 3", "tree");
            Assert.Contains("charaComment \"来てくれてありがとう。\"", tree);
            Assert.Contains("Read from local file : " + player.DataDir + "/audio/voice/voice_503.mp3", player.All.ToString());

            // The locked one plays nothing and tells its condition.
            tree = player.Run("tap ないしょの話", "wait 2", "tree");
            Assert.Contains("titleText \"未解放のボイス\"", tree);
            Assert.Contains("messageText \"絆ランク3で解放されるボイスです。\"", tree);
            tree = player.Run("tap 閉じる", "wait 2", "tree");
            Assert.False(Shows(tree, "TitleAndMessageAlertPopup(Clone)"), tree);
            Assert.Contains("charaComment \"来てくれてありがとう。\"", tree);
        }

        [Fact]
        public void MovieAlbumListsTheFreeAndHeldMoviesAndPlaysOneToItsEndAfterItsDownload()
        {
            using var player = AtHome(_server, "\"cards\":[1001],\"movies\":[502]");
            var tree = player.Run("tap MenuButton", "wait 8", "tap MovieButton", "wait 10", "tree");
            Assert.True(HasRoot(tree, "AlbumMovie"), tree);
            Assert.Contains("titleText \"ムービー\"", tree);
            Assert.Contains("title \"オープニング\"", tree);
            Assert.Contains("title \"第一章 エンディング\"", tree);
            Assert.DoesNotContain("第二章", tree);

            // The first tap asks before downloading it; no plays nothing.
            var movie = Path.Combine(player.DataDir, "movie", "movie_502.mp4");
            tree = player.Run("tap 第一章 エンディング", "wait 3", "tree");
            Assert.Contains("追加データ（24byte）をダウンロードします。", tree);
            player.Run("tap いいえ", "wait 3");
            Assert.False(File.Exists(movie));
            Assert.DoesNotContain("movie played", player.All.ToString());

            // Yes downloads it and plays it to its end; the album stays, and its back button goes to the menu.
            tree = player.Run("tap 第一章 エンディング", "wait 3", "tap はい", "wait 5", "tree");
            Assert.True(File.Exists(movie));
            Assert.Contains("[Handheld] movie played to its end: " + player.DataDir + "/movie/movie_502.mp4", player.All.ToString());
            Assert.True(HasRoot(tree, "AlbumMovie"), tree);
            tree = player.Run("tap NavigationController(Singleton)/backButton", "wait 5", "tree");
            Assert.True(HasRoot(tree, "MenuTop"), tree);
        }
    }

    [Collection("Game")]
    public class AlbumRuleTests
    {
        // A voice cell: plays (white button) when Default, when released, or for a costume voice only while that costume is worn;
        // the lock shows for a voice not released (never for a Default one), the new mark for a playable unread one not Default.
        [Theory]
        [InlineData(VoiceConditionType.Default, false, 0, true, false, false)]
        [InlineData(VoiceConditionType.intimacy, true, 0, true, false, true)]
        [InlineData(VoiceConditionType.intimacy, false, 0, false, true, false)]
        [InlineData(VoiceConditionType.costume, true, 811, true, false, true)]
        [InlineData(VoiceConditionType.costume, true, 812, false, false, false)]
        public void AVoiceCellPlaysOrIsLockedByItsCondition(VoiceConditionType condition, bool released, int worn, bool playable, bool locked, bool isNew)
        {
            Game.Goto(SceneType.SampleTop);
            ContentsDataManager.Instance.CharaDetailDto = new AlbumListDto { home_chara = new HomeCharaDto { m_costume_id = worn } };
            var cell = Object.Instantiate(Resources.Load<GameObject>("AlbumVoiceItem")).GetComponent<AlbumVoiceItemController>();
            try
            {
                cell.StartDrawData(new AlbumVoiceDto { m_voice_id = 501, title = "voice", condition_type = condition, condition_value = condition == VoiceConditionType.costume ? 811 : 3, is_released = released });
                Game.Wait(0.1f);
                Assert.Equal(playable ? Color.white : Color.gray, Game.GetField<Button>(cell, "_voiceButton").GetComponent<Image>().color);
                Assert.Equal(locked, Game.GetField<GameObject>(cell, "_lockIcon").activeSelf);
                Assert.Equal(isNew, Game.GetField<GameObject>(cell, "_newReleaseIcon").activeSelf);
            }
            finally
            {
                ContentsDataManager.Instance.CharaDetailDto = null;
                Object.Destroy(cell.gameObject);
            }
        }
    }
}
