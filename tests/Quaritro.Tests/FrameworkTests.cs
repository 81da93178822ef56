// The framework rules the samples rest on: alert buttons and callbacks, the popup stack, the selector maximum, stepper bounds and gauge steps.
using System.Collections.Generic;
using System.Linq;
using CyviRen.Sample15;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class FrameworkTests
    {
        /// <summary>
        /// Clicks the popup's only button and checks the callback is deferred: nothing has run in
        /// the clicking frame, and once a frame passes the callback has run with the popup already
        /// off the upper view and destroyed.
        /// </summary>
        [Fact]
        public void Alert_ButtonCallbackRunsOnceThePopupHasClosed()
        {
            Game.Goto(SceneType.SampleTop);
            // openAtCall starts true, so the later Assert.False passes only if the callback itself
            // found the popup gone from the upper view.
            bool called = false, openAtCall = true;
            AlertPopup popup = null;
            popup = AlertManager.ShowConfirmAlert("title", "message", AlertPopup.ButtonType.Positive, "了解", () =>
            {
                called = true;
                openAtCall = UpperViewManager.ExistsInUpper(popup.gameObject);
            });
            Game.Wait(1);
            Game.Click(popup.GetButtonByIndex(0).gameObject);
            Assert.False(called);
            Game.Wait(1);
            Assert.True(called);
            Assert.False(openAtCall);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
            // reference would not see.
            Assert.True(popup == null);
        }

        /// <summary>
        /// Shows how the back key picks a button across three alerts: a yes/no alert answers "no",
        /// a custom alert presses its first button marked for the back key, and an alert with none
        /// marked ignores the key.
        /// </summary>
        [Fact]
        public void Alert_BackKeyPressesTheFirstButtonMarkedForIt()
        {
            Game.Goto(SceneType.SampleTop);
            var results = new List<string>();
            var yesNo = AlertManager.ShowYesNoAlert("title", "message", "yes", "no", answer => results.Add(answer ? "yes" : "no"));
            Game.Wait(1);
            yesNo.OnClickBackKey();
            Game.Wait(1);
            Assert.Equal(new[] { "no" }, results);

            // Button "a" is not marked for the back key while "b" and "c" both are, so the back
            // key must choose "b", the first marked one, over the later "c".
            var custom = AlertManager.ShowAlert("title", "message", new[]
            {
                new AlertPopup.ButtonSettings("a", AlertPopup.ButtonType.Neutral, () => results.Add("a"), false),
                new AlertPopup.ButtonSettings("b", AlertPopup.ButtonType.Positive, () => results.Add("b"), true),
                new AlertPopup.ButtonSettings("c", AlertPopup.ButtonType.Negative, () => results.Add("c"), true),
            });
            Game.Wait(1);
            custom.OnClickBackKey();
            Game.Wait(1);
            Assert.Equal(new[] { "no", "b" }, results);

            var noBack = AlertManager.ShowAlert("title", "message", new[] { new AlertPopup.ButtonSettings("x", AlertPopup.ButtonType.Positive, () => results.Add("x"), false) });
            Game.Wait(1);
            noBack.OnClickBackKey();
            Game.Wait(1);
            // With no button marked, the back key leaves the popup open, and its button still
            // works afterwards.
            Assert.True(UpperViewManager.ExistsInUpper(noBack.gameObject));
            Game.Click(noBack.GetButtonByIndex(0).gameObject);
            Game.Wait(1);
            Assert.Equal(new[] { "no", "b", "x" }, results);
        }

        /// <summary>
        /// A bare object carrying only PopupBase is enough for UpperViewManager to show, hide and
        /// destroy it in these tests.
        /// </summary>
        static GameObject NewPopup(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<PopupBase>();
            return go;
        }

        /// <summary>
        /// Reads the grandparent's name, which these tests expect to be activeUIContainer or
        /// inactiveUIContainer, to tell whether a shown view is live or pushed down.
        /// </summary>
        static string Container(GameObject view)
        {
            return view.transform.parent.parent.name;
        }

        /// <summary>
        /// Shows the stack: the second popup moves the first to the inactive container and is the
        /// only interactable view. Hiding the second deactivates and unparents it and brings the
        /// first back. HideAndDestroy on the first leaves no modal.
        /// </summary>
        [Fact]
        public void UpperView_APopupSendsTheOnesBelowInactiveUntilItCloses()
        {
            Game.Goto(SceneType.SampleTop);
            var first = NewPopup("firstPopup");
            var second = NewPopup("secondPopup");
            UpperViewManager.Show(first);
            Game.Wait(1);
            Assert.Equal("activeUIContainer", Container(first));

            UpperViewManager.Show(second);
            Game.Wait(1);
            Assert.Equal("inactiveUIContainer", Container(first));
            Assert.Equal("activeUIContainer", Container(second));
            Assert.Equal(second, UpperViewManager.GetCurrentModalObject());
            Assert.Equal(new[] { second }, UpperViewManager.GetAllInteractableObjects(false));

            UpperViewManager.Hide(second);
            Game.Wait(1);
            Assert.False(second.activeSelf);
            Assert.Null(second.transform.parent);
            Assert.Equal("activeUIContainer", Container(first));
            Assert.Equal(first, UpperViewManager.GetCurrentModalObject());

            UpperViewManager.HideAndDestroy(first);
            Game.Wait(1);
            Assert.True(first == null);
            Assert.Null(UpperViewManager.GetCurrentModalObject());
        }

        /// <summary>
        /// The alert-layer view stays the current modal even though the popup-layer view was shown
        /// after it, so the later view waits inactive until the higher one is destroyed.
        /// </summary>
        [Fact]
        public void UpperView_AViewOnAHigherLayerStaysAboveALaterPopup()
        {
            Game.Goto(SceneType.SampleTop);
            var high = NewPopup("alertLayerPopup");
            var low = NewPopup("popupLayerPopup");
            UpperViewManager.Show(high, UpperViewMode.Popup, UpperViewLayer.Alert);
            Game.Wait(1);
            UpperViewManager.Show(low, UpperViewMode.Popup, UpperViewLayer.Popup);
            Game.Wait(1);
            Assert.Equal(high, UpperViewManager.GetCurrentModalObject());
            Assert.Equal("activeUIContainer", Container(high));
            Assert.Equal("inactiveUIContainer", Container(low));

            UpperViewManager.HideAndDestroy(high);
            Game.Wait(1);
            Assert.Equal(low, UpperViewManager.GetCurrentModalObject());
            Assert.Equal("activeUIContainer", Container(low));
            UpperViewManager.HideAndDestroy(low);
            Game.Wait(1);
        }

        // Sample 15's multiple selector: five items, three at most.
        static ItemSelectorView2 SelectorOfFive()
        {
            Game.Goto(SceneType.Sample15_ItemSelector);
            return Game.Find<ItemSelectorView2>();
        }

        /// <summary>
        /// Clicks each cell's "button" child in the order given, so the selection order follows the
        /// argument order.
        /// </summary>
        static void Press(ItemSelectorView2 selector, params int[] indexes)
        {
            foreach (var i in indexes) Game.Click(Game.Child(selector.GetCellByIndex(i), "button"));
        }

        /// <summary>
        /// Selected ids in selection order; here a cell's id is its index plus one, so pressing
        /// indexes 3, 1, 4 yields 4, 2, 5.
        /// </summary>
        static int[] Selected(ItemSelectorView2 selector)
        {
            return selector.selectedDataList.Select(d => d.id).ToArray();
        }

        /// <summary>
        /// With three at most, pressing index 3 after 0, 1 and 2 is refused and leaves no mark.
        /// Pressing 0 again deselects id 1, so the next press of 3 is accepted and appended: 2, 3,
        /// 4.
        /// </summary>
        [Fact]
        public void ItemSelector_AtItsMaximumRefusesMoreUntilOneIsDeselected()
        {
            var selector = SelectorOfFive();
            Press(selector, 0, 1, 2, 3);
            Assert.Equal(new[] { 1, 2, 3 }, Selected(selector));
            Assert.False(Game.Child(selector.GetCellByIndex(3), "selectedMark").activeSelf);
            Press(selector, 0, 3);
            Assert.Equal(new[] { 2, 3, 4 }, Selected(selector));
        }

        /// <summary>
        /// Lowering the maximum to one keeps only the earliest selection, id 4, and updates the
        /// cell marks at once without a frame passing.
        /// </summary>
        [Fact]
        public void ItemSelector_LoweringTheMaximumKeepsTheEarliestSelections()
        {
            var selector = SelectorOfFive();
            Press(selector, 3, 1, 4);
            Assert.Equal(new[] { 4, 2, 5 }, Selected(selector));
            selector.maxSelectableCount = 1;
            Assert.Equal(new[] { 4 }, Selected(selector));
            Assert.False(Game.Child(selector.GetCellByIndex(1), "selectedMark").activeSelf);
            Assert.True(Game.Child(selector.GetCellByIndex(3), "selectedMark").activeSelf);
        }

        [Fact]
        public void NumericStepper_ButtonsStopAtTheBoundsAndANarrowerRangeReclampsTheValue()
        {
            // Sample 21's stepper: a plus and a minus button.
            Game.Goto(SceneType.Sample21_InputComponents);
            var stepper = Game.Find<NumericStepper>();
            var text = Game.Child(stepper, "text").GetComponent<Text>();
            var plus = Game.Child(stepper, "plusButton").GetComponent<Button>();
            var minus = Game.Child(stepper, "minusButton").GetComponent<Button>();
            var changes = new List<int>();
            stepper.onChangeValue.AddListener(changes.Add);
            // Starts at 9 within 0 to 10, as the later steps show: one plus reaches the top.
            stepper.InitValues(9, 0, 10);

            Game.Click(plus.gameObject);
            Assert.Equal(10, stepper.currentValue);
            Assert.False(plus.interactable);
            // At the maximum the plus button is disabled, so this second click leaves the text at
            // 10 and records no change.
            Game.Click(plus.gameObject);
            Assert.Equal("10", text.text);

            // Narrowing the maximum below the value reclamps it to 4 and reports that change.
            // Raising the minimum to 3 leaves 4 alone, so only the later minus click reports 3.
            stepper.maxValue = 4;
            Assert.Equal(4, stepper.currentValue);
            Assert.True(minus.interactable);
            stepper.minValue = 3;
            Game.Click(minus.gameObject);
            Assert.Equal(3, stepper.currentValue);
            Assert.False(minus.interactable);
            Assert.True(plus.interactable);
            Assert.Equal(new[] { 10, 4, 3 }, changes);
        }

        [Fact]
        public void GaugeLoop_StepsThroughEachWholeLevelUpAndDown()
        {
            // Sample 13's first level-up view's experience gauge.
            Game.Goto(SceneType.Sample13_Gauge);
            // Reads the view's private _expGauge, since the test drives the gauge loop directly.
            var loop = Game.GetField<GaugeLoop>(Game.Find<CyviRen.Sample13.CharaLevelUpView>(), "_expGauge");
            var levels = new List<int>();
            var shown = new List<float>();
            loop.onLoopGauge.AddListener(levels.Add);
            loop.onChangeValue.AddListener(shown.Add);
            // Starts at 0.5 in a 0 to 3 range; the whole part of the value is the level and the
            // fraction is the gauge's fill.
            loop.Init(0.5f, 0, 3);

            // From 0.5 to 2.25 the loop crosses levels 1 and 2 and reports each as a lap. The wait
            // ends when IsLoopRequired turns false, failing after three seconds.
            loop.SetValue(2.25f);
            Assert.True(Game.RunUntil(() => !loop.IsLoopRequired(), 3f));
            Assert.Equal(new[] { 1, 2 }, levels);
            Assert.Equal(2.25f, loop.currentValue, 3);

            loop.SetValue(3f);
            Assert.True(Game.RunUntil(() => !loop.IsLoopRequired(), 3f));
            Assert.Equal(3f, loop.currentValue, 3);
            // At the range's top value of 3 the inner gauge shows full (1) rather than an empty
            // new lap.
            Assert.Equal(1f, loop.gauge.currentValue, 3);

            levels.Clear();
            shown.Clear();
            loop.SetValue(0.5f);
            Assert.True(Game.RunUntil(() => !loop.IsLoopRequired(), 3f));
            Assert.Equal(0.5f, loop.currentValue, 3);
            Assert.Equal(new[] { 2, 1 }, levels);
            // Going down reports levels 2 then 1, and every shown value is at most the one before
            // it, within 1e-4.
            Assert.True(shown.Zip(shown.Skip(1), (a, b) => b <= a + 1e-4f).All(x => x), "the gauge went back up: " + string.Join(", ", shown));

            // A new value set while the next lap waits for its interval drops that lap.
            Game.SetField(loop, "_nextLoopStartInterval", 1f);
            loop.Init(0.5f, 0, 9);
            levels.Clear();
            loop.SetValue(2.25f);
            // With a one-second pause between laps, the second value arrives after the first lap.
            // The lap to 2 is dropped and the loop continues from 3 to 5, giving 1, 3, 4, 5.
            Assert.True(Game.RunUntil(() => levels.Count == 1, 3f));
            loop.SetValue(5.5f);
            Game.Wait(8f);
            Assert.Equal(5.5f, loop.currentValue, 3);
            Assert.Equal(new[] { 1, 3, 4, 5 }, levels);
        }
    }
}
