// The rules the story screens rest on, through the client's own code in-process: the script engine's reading of a scenario
// (its commands, jumps, choices and waits, and the files it names), its playing (lines, a choice's jump, auto, skip, history,
// the end), and a main route's release conditions.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Quaritro.Story;
using ScriptEngine;
using Xunit;

namespace Quaritro.Tests
{
    public class StoryRuleTests
    {
        const string Scenario =
            "<story><sheet number=\"1\">" +
            "<block label=\"s1.t1\">" +
            "<image name=\"bg_1.png\"><act_fix far=\"BACKGROUND\"/></image>" +
            "<image name=\"chara_1.png\"/>" +
            "<sound name=\"bgm_1.mp3\"><act_sound source=\"BGM\"/></sound>" +
            "<piece label=\"s1.t1.l1\"><text speaker=\"A\" message=\"one\" voice=\"v_1.mp3\"/></piece>" +
            "<piece label=\"s1.t1.l2\"><text speaker=\"B\" message=\"two\"/><sound name=\"se_1.mp3\"><act_sound source=\"SE\"/></sound><act_sleep span=\"0.5\"/></piece>" +
            "<selector><choice text=\"sea\" to_label=\"s1.t2\"/><choice text=\"town\" to_label=\"s1.t3\"/><choice image=\"no_text.png\"/></selector>" +
            "</block>" +
            "<block label=\"s1.t2\"><piece><text speaker=\"A\" message=\"sea\"/></piece><act_jump/></block>" +
            "<block label=\"s1.t3\"><piece><text speaker=\"A\" message=\"town\"/></piece><act_jump switch=\"END\"/></block>" +
            "<unknown/></sheet></story>";

        static IEnumerable<Unit> All(Unit u) { return new[] { u }.Concat(u.Units.SelectMany(All)); }

        [Fact]
        public void LoaderReadsTheScenariosCommandsJumpsChoicesAndWaitsAndTheFilesItNames()
        {
            var loader = new Loader(null, Config.ForceNewInstance());
            var body = loader.Load(Encoding.UTF8.GetBytes(Scenario));
            var sheet = Assert.Single(body.Sheets);
            Assert.Equal(1, sheet.Number);
            // Blocks by their labels; an element of no known kind is left out.
            Assert.Equal(new[] { "s1.t1", "s1.t2", "s1.t3" }, sheet.Units.Select(u => ((ArticleBlock)u).Label));
            var units = All(sheet).ToList();
            Assert.Equal(new[] { "A:one", "B:two", "A:sea", "A:town" }, units.OfType<ArticleText>().Select(t => t.Speaker + ":" + t.Message));
            Assert.Equal(0.5f, units.OfType<ActSleep>().Single().Span);
            Assert.Equal(new[] { SwitchType.DEFAULT, SwitchType.END }, units.OfType<ActJump>().Select(j => j.Switch));
            // A choice needs its text; each names the block it jumps to.
            var choices = units.OfType<ArticleSelector>().Single().Units.OfType<ArticleChoice>().ToList();
            Assert.Equal(new[] { "sea>s1.t2", "town>s1.t3" }, choices.Select(c => c.Text + ">" + c.ToLabel));

            // The files by kind: the background apart from the other images, the sounds by their source, the line's voice.
            var files = loader.GetUseImageList(Encoding.UTF8.GetBytes(Scenario));
            Assert.Equal(new[] { "bg_1.png" }, files["background"]);
            Assert.Equal(new[] { "chara_1.png" }, files["character"]);
            Assert.Equal(new[] { "bgm_1.mp3" }, files["bgm"]);
            Assert.Equal(new[] { "se_1.mp3" }, files["se"]);
            Assert.Equal(new[] { "v_1.mp3" }, files["voice"]);

            // Bytes that are no XML story: nothing read.
            Assert.Null(loader.Load(Encoding.UTF8.GetBytes("not a story")));
            Assert.Empty(loader.GetUseImageList(null));
        }

        [Fact]
        public void HandlerPlaysTheLinesJumpsToAChoicesBlockGoesAutoShowsHistoryAndEndsOrSkips()
        {
            var dir = Path.Combine(Path.GetTempPath(), "quaritro-story-" + System.Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "s1.xml", Scenario);
            Config.ForceNewInstance();
            var handler = StoryHandler.Singleton();
            int ended = 0, skipped = 0;
            handler.Engine2Site.OnEndScript = c => ended++;
            handler.Engine2Site.OnSkipScript = c => skipped++;
            string settings = "{\"scenario_id\":\"s1\",\"local_dir_script\":\"" + dir + "\"}";

            handler.Load(settings);
            Assert.True(handler.IsPlaying);
            Assert.Equal("one", handler.CurrentText.Message);
            handler.OnPressAnywhere();
            Assert.Equal("two", handler.CurrentText.Message);
            // The choice "town" jumps to its block's first line; the history holds the lines shown up to it.
            handler.OnLoadScript("s1", 1, "s1.t3");
            Assert.Equal("town", handler.CurrentText.Message);
            string history = null;
            handler.OnRequestToShowHistory(h => history = h);
            Assert.Contains("\"message\":\"one\"", history);
            Assert.Contains("\"message\":\"town\"", history);
            // Another script's or sheet's jump is not followed.
            handler.OnLoadScript("other", 1, "s1.t1");
            handler.OnLoadScript("s1", 2, "s1.t1");
            Assert.Equal("town", handler.CurrentText.Message);

            // Auto goes on by itself; a tap while auto only returns to manual.
            handler.OnLoadScript("s1", 1, "s1.t1");
            handler.OnAutoForward();
            handler.Update(1f);
            Assert.Equal("two", handler.CurrentText.Message);
            handler.OnPressAnywhere();
            Assert.False(handler.Progress.IsAutoForward());
            Assert.Equal("two", handler.CurrentText.Message);
            handler.Update(1f);
            Assert.Equal("two", handler.CurrentText.Message);

            // Past the last line the script ends once.
            handler.OnLoadScript("s1", 1, "s1.t3");
            handler.OnPressAnywhere();
            handler.OnPressAnywhere();
            Assert.False(handler.IsPlaying);
            Assert.Equal((1, 0), (ended, skipped));

            // An END jump order ends; a skip ends through the skip handler.
            handler.Load(settings);
            handler.OnReceiveJumpOrder(StoryJumpType.END);
            Assert.Equal((2, 0), (ended, skipped));
            handler.Load(settings);
            handler.OnReceiveTextProgress(new TextProgress(TextSpeed.SKIP));
            Assert.Equal((2, 1), (ended, skipped));
            handler.Finish();
        }

        [Fact]
        public void MainRouteReleaseConditionsReadTheServersFlags()
        {
            var route = new StoryRouteMainDto
            {
                release_flag = false,
                unrelease_message = "",
                release_condition = new List<StoryRouteMainDto.ReleaseConditon>
                {
                    new StoryRouteMainDto.ReleaseConditon { type = StoryRouteMainDto.ReleaseConditon.ReleaseConditonType.stage, is_clear = true },
                    new StoryRouteMainDto.ReleaseConditon { type = StoryRouteMainDto.ReleaseConditon.ReleaseConditonType.intimacy, is_clear = false },
                },
                story_list = new List<StoryDto> { new StoryDto { read_flag = true }, new StoryDto { read_flag = false } },
            };
            Assert.True(route.IsCompleteFirstHalf);
            Assert.False(route.IsEnoughIntimacyRank);
            // Locked with no message: its conditions show; with a message it is still to come (the chapter can't be tapped).
            Assert.False(route.IsComingSoon);
            route.unrelease_message = "COMING SOON";
            Assert.True(route.IsComingSoon);
            // A route is read through when every story is read.
            Assert.False(route.IsRouteComplete());
            route.story_list[1].read_flag = true;
            Assert.True(route.IsRouteComplete());
        }
    }
}
