// Scene history in SceneTransitionManager: going back, what CanBackScene allows, GotoBackScene, and requests made during OnEnterScene.
using RALDATOR.UpperView;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class SceneHistoryTests
    {

        [Fact]
        public void BackScene_ReturnsToThePreviousSceneWithItsParameter()
        {
            Game.Goto(SceneType.SampleTop);
            // The parameter is stored with the history entry.
            Assert.True(Game.Arrives(SceneType.Sample19_CustomCarousel, () => SceneTransitionManager.GotoScene(SceneType.Sample19_CustomCarousel, "param-19")));
            Game.Goto(SceneType.Sample10_TransitionUIAnimation);

            Assert.True(Game.Arrives(SceneType.Sample19_CustomCarousel, () => Assert.True(SceneTransitionManager.BackScene())));
            // Going back restores that scene's parameter, and prevScene becomes the scene just
            // left.
            Assert.Equal("param-19", SceneTransitionManager.currentSceneParam);
            Assert.Equal(SceneType.Sample10_TransitionUIAnimation, SceneTransitionManager.prevScene);

            Assert.True(Game.Arrives(SceneType.SampleTop, () => Assert.True(SceneTransitionManager.BackScene())));
        }

        [Fact]
        public void CanBackScene_NeedsASceneBeforeTheCurrentOne()
        {
            Game.Goto(SceneType.SampleTop);
            Assert.True(Game.Arrives(SceneType.Sample19_CustomCarousel, () =>
            {
                // Each GotoBackScene takes the current scene out of the history, so the loop
                // empties it down to the carousel.
                while (SceneTransitionManager.CanBackScene())
                    SceneTransitionManager.GotoBackScene(SceneType.Sample19_CustomCarousel);
            }));
            Game.Wait(1);

            // With no scene before the current one, BackScene does nothing and returns false.
            Assert.False(SceneTransitionManager.BackScene());
            Game.Goto(SceneType.SampleTop);
            // Going to SampleTop from here leaves no scene to go back to. One more scene makes
            // going back possible.
            Assert.False(SceneTransitionManager.CanBackScene());
            Game.Goto(SceneType.Sample19_CustomCarousel);
            Assert.True(SceneTransitionManager.CanBackScene());
        }

        [Fact]
        public void GotoBackScene_DropsTheCurrentSceneFromHistoryAndAddsNone()
        {
            Game.Goto(SceneType.SampleTop);
            Game.Goto(SceneType.Sample19_CustomCarousel);
            Game.Goto(SceneType.Sample10_TransitionUIAnimation);

            // Sample10 does not stay in the history.
            Assert.True(Game.Arrives(SceneType.Sample14_ItemLister, () => SceneTransitionManager.GotoBackScene(SceneType.Sample14_ItemLister)));
            Game.Wait(1);

            // Going back from Sample14 lands on SampleTop.
            Assert.True(Game.Arrives(SceneType.SampleTop, () => Assert.True(SceneTransitionManager.BackScene())));
        }

        [Fact]
        public void GotoScene_DuringOnEnterSceneWaitsUntilTheSceneHasEntered()
        {
            Game.Goto(SceneType.SampleTop);
            SceneTransitionManager.GotoScene(SceneType.Sample4_Loading);
            // The wait lasts until the Sample4 controller exists, so its OnEnterScene is under
            // way.
            Assert.True(Game.RunUntil(() => SceneTransitionManager.currentScene == SceneType.Sample4_Loading && Game.Find<CyviRen.Sample4.Sample4Controller>() != null));
            Game.Wait(0.5f);

            // Sample4's OnEnterScene shows its loading view for 3 seconds.
            SceneTransitionManager.GotoScene(SceneType.Sample19_CustomCarousel);
            Game.Wait(1.5f);
            // A request made during OnEnterScene is held: 1.5 s later the scene has not changed
            // and nextScene is still unset.
            Assert.Equal(SceneType.Sample4_Loading, SceneTransitionManager.currentScene);
            Assert.Null(SceneTransitionManager.nextScene);

            // The held request goes through once the enter has finished.
            Assert.True(Game.Arrives(SceneType.Sample19_CustomCarousel, () => { }));
        }
    }
}
