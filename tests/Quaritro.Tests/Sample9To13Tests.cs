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
        // A copy of a blank prefab that holds T, with what the prefab would hold set up by prepare first.
        static T FromPrefab<T>(string name, Transform parent, System.Action<T> prepare) where T : Component
        {
            var prefab = (GameObject)Resources.Load("Prefabs/" + name);
            prepare(prefab.GetComponent<T>());
            return Object.Instantiate(prefab, parent).GetComponent<T>();
        }

        [Fact]
        public void Sample9_ShowDuringScrollFadesInOnDragAndOutWhenTheScrollStops()
        {
            Game.Goto(SceneType.Sample9_ScrollRectEx);
            var root = Game.Find<Sample9Controller>().transform;
            var scroll = new GameObject("scrollRect").AddComponent<ScrollRectEx>();
            scroll.transform.SetParent(root, false);
            scroll.viewport = (RectTransform)new GameObject("viewport").transform;
            scroll.viewport.SetParent(scroll.transform, false);
            scroll.viewport.sizeDelta = new Vector2(600, 600);
            scroll.content = (RectTransform)new GameObject("content").transform;
            scroll.content.SetParent(scroll.viewport, false);
            scroll.content.sizeDelta = new Vector2(600, 6000);
            scroll.horizontal = false;
            var holder = new GameObject("showDuringScroll");
            holder.SetActive(false);
            holder.transform.SetParent(root, false);
            var show = holder.AddComponent<ShowDuringScroll>();
            Game.SetField(show, "_scrollRect", scroll);
            holder.SetActive(true);
            var group = holder.GetComponent<CanvasGroup>();
            Game.Wait(0.5f);
            Assert.Equal(0f, group.alpha);

            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.beginDragHandler);
            data.delta = new Vector2(0, 40);
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.dragHandler);
            Game.Wait(0.3f);
            Assert.Equal(1f, group.alpha);
            ExecuteEvents.Execute(scroll.gameObject, data, ExecuteEvents.endDragHandler);
            Game.Wait(0.3f);
            Assert.Equal(1f, group.alpha);
            Assert.True(Game.RunUntil(() => group.alpha == 0f, 5f));
            Assert.True(scroll.velocity.magnitude <= 50f);
        }

        [Fact]
        public void Sample10_TransitionUIControllerShowsItsGroupsOnAppearAndHidesThemBeforeExit()
        {
            TransitionUIController controller = null;
            CanvasGroup group = null;
            Game.Goto(SceneType.Sample10_TransitionUIAnimation, () =>
            {
                var root = Game.Find<CyviRen.Sample10.Sample10Controller>().transform;
                var target = new GameObject("moveAndFadeUIGroup");
                target.transform.SetParent(root, false);
                target.AddComponent<MoveAndFadeUIGroup>();
                group = target.GetComponent<CanvasGroup>();
                var holder = new GameObject("transitionUIController");
                holder.SetActive(false);
                holder.transform.SetParent(root, false);
                controller = holder.AddComponent<TransitionUIController>();
                Game.SetField(controller, "_transitionUIGroupObjects", new[] { target });
                holder.SetActive(true);
                Assert.Equal(0f, group.alpha);
            });
            Assert.Equal(1f, group.alpha);
            Assert.False(controller.animating);

            Assert.True(Game.Arrives(SceneType.SampleTop, () =>
            {
                Game.Back();
                Assert.True(controller.animating);
                Assert.False(group.blocksRaycasts);
                Assert.Equal(SceneType.Sample10_TransitionUIAnimation, SceneTransitionManager.currentScene);
                Game.Wait(0.3f);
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
                Assert.Equal(0, loads);
                Assert.True(SceneManager.GetSceneByName(background).isLoaded);
            }
            finally
            {
                SceneManager.sceneLoaded -= count;
            }
            Game.Goto(SceneType.SampleTop);
            Assert.False(SceneManager.GetSceneByName(background).isLoaded);
        }

        const string CharaJson = "[{\"max_level\":5,\"before_status\":{\"level\":1,\"exp_percent\":50},\"after_status\":{\"level\":3,\"exp_percent\":25}},"
            + "{\"max_level\":9,\"before_status\":{\"level\":4,\"exp_percent\":0},\"after_status\":{\"level\":5,\"exp_percent\":80}}]";

        [Fact]
        public void Sample13_LevelUpGaugesPlayLevelByLevelAndSkipShowsTheResult()
        {
            CharaLevelUpView[] views = null;
            Game.Goto(SceneType.Sample13_Gauge, () =>
            {
                var controller = Game.Find<Sample13Controller>();
                // The view prefab's loop gauge sits on a filled image gauge.
                views = new[] { 0, 1 }.Select(_ => FromPrefab<CharaLevelUpView>("CharaLevelUpView", controller.transform, view =>
                    Game.GetField<Image>(Game.Child(view, "expGauge").GetComponent<FilledGauge>(), "_currentGauge").type = Image.Type.Filled)).ToArray();
                Game.SetField(controller, "_levelUpViews", views);
                Game.SetField(controller, "_charaDataJson", CharaJson);
            });
            string Level(int i) => Game.Child(views[i], "levelText").GetComponent<Text>().text;
            string Exp(int i) => Game.Child(views[i], "expText").GetComponent<Text>().text;
            Assert.Equal(new[] { "1/5", "50%", "4/9", "0%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });

            Game.Tap("playLevelUpButton");
            Assert.False(PlayerHostButton("playLevelUpButton").interactable);
            Assert.True(PlayerHostButton("skipLevelUpButton").interactable);
            Assert.True(Game.RunUntil(() => Level(0) == "2/5", 2f));
            Assert.Equal("4/9", Level(1));
            Assert.True(Game.RunUntil(() => Level(0) == "3/5" && Exp(0) == "25%", 2f));
            Assert.True(Game.RunUntil(() => Level(1) == "5/9" && Exp(1) == "80%", 3f));
            Assert.True(Game.RunUntil(() => PlayerHostButton("playLevelUpButton").interactable, 2f));
            Assert.False(PlayerHostButton("skipLevelUpButton").interactable);

            Game.Tap("playLevelUpButton");
            Game.Wait(0.2f);
            Assert.Equal("1/5", Level(0));
            Game.Tap("skipLevelUpButton");
            Assert.Equal(new[] { "3/5", "25%", "5/9", "80%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });
            Game.Wait(3);
            Assert.Equal(new[] { "3/5", "25%", "5/9", "80%" }, new[] { Level(0), Exp(0), Level(1), Exp(1) });
            Assert.True(PlayerHostButton("playLevelUpButton").interactable);
        }

        static Button PlayerHostButton(string name)
        {
            return Player.PlayerHost.Find(name).GetComponent<Button>();
        }
    }
}
