// The samples menu: its entries, opening a sample from it and coming back.
using System.Linq;
using CyviRen.Top;
using RALDATOR.UpperView;
using UnityEngine;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// Tests in one collection never run in parallel, and these share the one game.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        [Fact]
        public void Menu_ShowsItsTwentyOneEntries()
        {
            Game.Goto(SceneType.SampleTop);
            var names = Object.FindObjectsOfType<MenuItem>().Select(item => item.currentData.name).ToList();
            Assert.Equal(21, names.Count);
            for (int i = 1; i <= 21; i++)
                Assert.Contains(names, n => n.StartsWith("サンプル" + ToWide(i) + "："));
            Assert.True(Game.Shows("サンプル２１：数値入力コンポーネント"));
        }

        [Fact]
        public void Menu_TappingAnEntryOpensThatSample()
        {
            Game.Goto(SceneType.SampleTop);
            Assert.True(Game.Arrives(SceneType.Sample19_CustomCarousel, () => Game.Tap("サンプル１９：カルーセルのカスタマイズ")));
            Game.Wait(1);
            Assert.NotNull(Game.Find<CyviRen.Sample19.Sample19Controller>());
            Assert.Null(Game.Find<SampleTopController>());
        }

        [Fact]
        public void Sample_BackButtonReturnsToTheMenu()
        {
            Game.Goto(SceneType.Sample19_CustomCarousel);
            Assert.True(Game.Arrives(SceneType.SampleTop, () => Game.Back()));
            Game.Wait(1);
            Assert.True(Game.Shows("サンプル１：シーン遷移"));
        }

        static string ToWide(int n)
        {
            // Each ASCII digit is shifted to its full-width form: 19 gives "１９".
            return new string(n.ToString().Select(c => (char)(c - '0' + '０')).ToArray());
        }
    }
}
