// Samples 9 to 13: ScrollRectEx with ShowDuringScroll, TransitionUIController, the shared additive background and the level-up gauges.
using System.Linq;
using CyviRen.Sample13;
using CyviRen.Sample9;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class Sample9To13Tests
    {
        [Fact]
        public void Sample9_ShowDuringScrollFadesInOnDragAndOutWhenTheScrollStops()
        {
            Game.Goto(SceneType.Sample9_ScrollRectEx);
            var show = Game.Find<ShowDuringScroll>();
            var scroll = Game.GetField<ScrollRectEx>(show, "_scrollRect");
            var group = show.GetComponent<CanvasGroup>();
            // The overlay is hidden while nothing scrolls.
            Assert.Equal(0f, group.alpha);

            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.beginDragHandler);
            // A 40 px drag step is what makes the scroll move and the overlay fade in within 0.3
            // s.
            data.delta = new Vector2(0, 40);
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.dragHandler);
            Game.Wait(0.3f);
            Assert.Equal(1f, group.alpha);
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.endDragHandler);
            Game.Wait(0.3f);
            // The overlay stays visible right after the drag ends, while the scroll keeps moving.
            Assert.Equal(1f, group.alpha);
            Assert.True(Game.RunUntil(() => group.alpha == 0f, 5f));
            // It fades out only once the scroll has slowed, and by then the speed is at most 50.
            Assert.True(scroll.velocity.magnitude <= 50f);
        }

        [Fact]
        public void Sample10_TransitionUIControllerShowsItsGroupsOnAppearAndHidesThemBeforeExit()
        {
            float alphaOnEnter = -1;
            // The callback reads the alpha while the scene is being entered, before the groups
            // appear.
            Game.Goto(SceneType.Sample10_TransitionUIAnimation, () => alphaOnEnter = Game.Find<MoveAndFadeUIGroup>().GetComponent<CanvasGroup>().alpha);
            var controller = Game.Find<TransitionUIController>();
            var group = Game.Find<MoveAndFadeUIGroup>().GetComponent<CanvasGroup>();
            Assert.Equal(0f, alphaOnEnter);
            Assert.Equal(1f, group.alpha);
            Assert.False(controller.animating);

            Assert.True(Game.Arrives(SceneType.SampleTop, () =>
            {
                Game.Back();
                Assert.True(controller.animating);
                // While the exit animates, the group stops taking raycasts, so it ignores taps,
                // and the scene stays current.
                Assert.False(group.blocksRaycasts);
                Assert.Equal(SceneType.Sample10_TransitionUIAnimation, SceneTransitionManager.currentScene);
                Game.Wait(0.3f);
                // The group has faded out within 0.3 s.
                Assert.Equal(0f, group.alpha);
            }));
        }

        [Fact]
        public void Sample11_TwoScenesShareTheAdditiveBackgroundGoingNextAndBack()
        {
            const string background = "Sample_Additive_CommonBg";
            Game.Goto(SceneType.Sample11_MultiScene_1);
            Assert.True(SceneManager.GetSceneByName(background).isLoaded);
            Assert.Equal(1f, Game.Find<CyviRen.Sample11.Sample11Controller_1>().GetComponentsInChildren<CanvasGroup>().Single().alpha);

            int loads = 0;
            // The loads of the shared background are counted while moving between the two scenes.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> count = (scene, mode) => { if (scene.name == background) loads++; };
            SceneManager.sceneLoaded += count;
            try
            {
                Assert.True(Game.Arrives(SceneType.Sample11_MultiScene_2, () => Game.Tap("nextSceneButton")));
                Game.Wait(0.5f);
                var bottom = Game.Find<CyviRen.Sample11.Sample11Controller_2>().GetComponentsInChildren<CanvasGroup>().Single();
                Assert.Equal(0f, bottom.transform.localPosition.y, 1);
                Assert.Equal(1f, bottom.alpha);
                Assert.True(Game.Arrives(SceneType.Sample11_MultiScene_1, () => Game.Tap("prevSceneButton")));
                // Zero loads means the background stayed loaded across both changes and was not
                // loaded again.
                Assert.Equal(0, loads);
                Assert.True(SceneManager.GetSceneByName(background).isLoaded);
            }
            finally
            {
                // The handler is removed even on failure, so it does not count loads in later
                // tests.
                SceneManager.sceneLoaded -= count;
            }
            Game.Goto(SceneType.SampleTop);
            // Going to a scene that does not use the background unloads it.
            Assert.False(SceneManager.GetSceneByName(background).isLoaded);
        }

        [Fact]
        public void Sample13_LevelUpGaugesPlayLevelByLevelAndSkipShowsTheResult()
        {
            Game.Goto(SceneType.Sample13_Gauge);
            var views = Game.GetField<CharaLevelUpView[]>(Game.Find<Sample13Controller>(), "_levelUpViews");
            string Level(int i) => Game.Child(views[i], "levelText").GetComponent<Text>().text;
            string Exp(int i) => Game.Child(views[i], "expText").GetComponent<Text>().text;
            // Starting values: level 1 of 5 at 50%, and level 4 of 9 at 0%.
            Assert.Equal(new[] { "1/5", "50%", "4/9", "0%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });

            Game.Tap("playLevelUpButton");
            // While the gauges play, Play is disabled and Skip is enabled. They swap back at the
            // end.
            Assert.False(PlayerHostButton("playLevelUpButton").interactable);
            Assert.True(PlayerHostButton("skipLevelUpButton").interactable);
            Assert.True(Game.RunUntil(() => Level(0) == "2/5", 2f));
            // The gauges play one after another, so the second stays at 4/9 while the first levels
            // up.
            Assert.Equal("4/9", Level(1));
            Assert.True(Game.RunUntil(() => Level(0) == "3/5" && Exp(0) == "25%", 2f));
            Assert.True(Game.RunUntil(() => Level(1) == "5/9" && Exp(1) == "80%", 3f));
            Assert.True(Game.RunUntil(() => PlayerHostButton("playLevelUpButton").interactable, 2f));
            Assert.False(PlayerHostButton("skipLevelUpButton").interactable);

            Game.Tap("playLevelUpButton");
            Game.Wait(0.2f);
            Assert.Equal("1/5", Level(0));
            Game.Tap("skipLevelUpButton");
            // Skip jumps at once to the final values.
            Assert.Equal(new[] { "3/5", "25%", "5/9", "80%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });
            Game.Wait(3);
            // After 3 s the values have not moved, so Skip left no animation running.
            Assert.Equal(new[] { "3/5", "25%", "5/9", "80%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });
            Assert.True(PlayerHostButton("playLevelUpButton").interactable);
        }

        static Button PlayerHostButton(string name)
        {
            return Player.PlayerHost.Find(name).GetComponent<Button>();
        }
    }
}
