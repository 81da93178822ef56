// Samples 1 to 3: the scene-transition hooks, the popups and the alerts each sample sets out.
using System.Linq;
using CyviRen.Sample2;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// Every class in the "Game" collection drives the one running game, so xUnit runs them one at
    /// a time and never in parallel.
    /// </summary>
    [Collection("Game")]
    public class Sample1To3Tests
    {
        [Fact]
        public void Sample1_GroupsSlideInOnAppearAndOutBeforeTheSceneExits()
        {
            // After 0.5 s the groups have finished sliding in and rest at x = -640 and +640.
            Game.Goto(SceneType.Sample1_SceneHandler);
            Game.Wait(0.5f);
            var left = SceneObject("leftUIGroup").transform;
            var right = SceneObject("rightUIGroup").transform;
            Assert.Equal(-640f, left.localPosition.x, 1);
            Assert.Equal(640f, right.localPosition.x, 1);

            // Back starts the exit but must not leave the scene until both groups have slid out to
            // ±960.
            Game.Back();
            Game.Wait(0.5f);
            Assert.Equal(SceneType.Sample1_SceneHandler, SceneTransitionManager.currentScene);
            Assert.Equal(-960f, left.localPosition.x, 1);
            Assert.Equal(960f, right.localPosition.x, 1);
            // The scene change to SampleTop has to happen within 2 s, once the slide-out is over.
            Assert.True(Game.Arrives(SceneType.SampleTop, () => { }, 2f));
        }

        [Fact]
        public void Sample2_ScenePrefabSlideInAndNestedPopupsOpenAndClose()
        {
            Game.Goto(SceneType.Sample2_Popup);
            var scenePopup = SceneObject("inScenePopup1");
            var sceneParent = scenePopup.transform.parent;

            Game.Tap("showScenePopupButton");
            Game.Wait(1);
            // Showing a popup that was placed in the scene moves it into the upper view.
            Assert.True(UpperViewManager.ExistsInUpper(scenePopup));
            Assert.StartsWith("シーン内に配置したポップアップです。", Game.Child(scenePopup.transform, "messageText").GetComponent<Text>().text);
            Game.Click(Game.Child(scenePopup.transform, "closeButton"));
            Game.Wait(1);
            // Closing it keeps the object and hands it back to its scene parent inactive, so it
            // can be shown again.
            Assert.True(scenePopup != null && !scenePopup.activeSelf && scenePopup.transform.parent == sceneParent);

            Game.Tap("showSlideInPopupButton");
            var slideIn = SceneObject("inScenePopup2");
            // The slide-in popup starts below y = -600 and must reach 0 within 0.5 s.
            Assert.True(slideIn.transform.localPosition.y < -600f);
            Game.Wait(0.5f);
            Assert.Equal(0f, slideIn.transform.localPosition.y, 1);
            Game.Click(Game.Child(slideIn.transform, "closeButton"));
            Game.Wait(1);

            Game.Tap("showPrefabPopupButton");
            Game.Wait(1);
            var prefabPopup = Game.Find<PrefabPopup>();
            Assert.NotNull(prefabPopup);
            Game.Click(Game.Child(prefabPopup, "closeButton"));
            Game.Wait(1);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // prefab popup was destroyed, not just hidden.
            Assert.True(prefabPopup == null);

            Game.Tap("showInfinitePopupButton");
            Game.Wait(1);
            // This makes 11 more requests after the first popup, 12 in all, so the cap of 10 is
            // pushed past.
            for (int i = 1; i < 12; i++)
            {
                Game.Click(Game.Child(UpperViewManager.GetCurrentModalObject().transform, "showPopupButton"));
                Game.Wait(1);
            }
            var top = UpperViewManager.GetCurrentModalObject();
            Assert.Equal(10, Object.FindObjectsOfType<InfinitePopup>().Length);
            Assert.Contains(">10<", Game.Child(top.transform, "countText").GetComponent<Text>().text);
            // At the tenth popup its own open button is disabled, which is why the extra clicks
            // add nothing.
            Assert.False(Game.Child(top.transform, "showPopupButton").GetComponent<Button>().interactable);
            Game.Click(Game.Child(top.transform, "closeButton"));
            Game.Wait(1);
            // Closing the top popup uncovers the ninth one, still open.
            Assert.Contains(">9<", Game.Child(UpperViewManager.GetCurrentModalObject().transform, "countText").GetComponent<Text>().text);

            Game.Goto(SceneType.SampleTop);
            // Leaving the scene removes every open InfinitePopup, however many are stacked.
            Assert.Empty(Object.FindObjectsOfType<InfinitePopup>());
        }

        [Fact]
        public void Sample3_AlertsCallBackWithTheButtonPressedAndTheExitWaitsForItsAlert()
        {
            Game.Goto(SceneType.Sample3_Alert);
            // Logs are cleared so Logged only sees what this test's alerts write.
            Game.Logs.Clear();

            Game.Tap("showConfirmAlertButton");
            Game.Wait(1);
            // The confirm alert is closed through its button, found by that label.
            Game.Tap("このボタンをタップで閉じる");
            Game.Wait(1);
            Assert.True(Game.Logged("「OK」ボタンが押された"));

            Game.Tap("showYesNoAlertButton");
            Game.Wait(1);
            Assert.True(Game.Shows("はい・いいえアラート"));
            Game.Tap("いいえ");
            Game.Wait(1);
            Assert.True(Game.Logged("「いいえ」を選択"));
            // A closed alert is gone from the scene and not just hidden.
            Assert.Null(Game.Find<AlertPopup>());

            Game.Tap("showCustomAlertButton");
            Game.Wait(1);
            var labels = Game.Find<AlertPopup>().GetGeneratedButtons().Select(b => b.GetComponentInChildren<Text>().text).ToArray();
            // The custom alert creates its buttons in the order they were given.
            Assert.Equal(new[] { "ボタン１", "ボタン２", "ボタン３" }, labels);
            Game.Tap("ボタン３");
            Game.Wait(1);
            Assert.True(Game.Logged("「ボタン３」を選択"));
            // Only the pressed button's callback runs.
            Assert.False(Game.Logged("「ボタン１」を選択") || Game.Logged("「ボタン２」を選択"));

            // Back first opens an alert, and the scene stays current while the alert is up.
            Game.Back();
            Game.Wait(2);
            Assert.Equal(SceneType.Sample3_Alert, SceneTransitionManager.currentScene);
            Assert.True(Game.Shows("OK"));
            // Only tapping OK lets the exit go on, and the change has to land within 3 s.
            Assert.True(Game.Arrives(SceneType.SampleTop, () => Game.Tap("OK"), 3f));
        }

        /// <summary>
        /// The assertion message names the object that was not found, so a failure says which one.
        /// </summary>
        static GameObject SceneObject(string name)
        {
            var go = Player.PlayerHost.Find(name);
            Assert.True(go != null, "no active object " + name);
            return go;
        }
    }
}
