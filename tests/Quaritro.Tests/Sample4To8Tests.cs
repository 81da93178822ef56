// Samples 4 to 8: loading views, the tutorial scenario, toasts, the touch inputs and the animated texts.
using CyviRen.Sample5;
using Player;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class Sample4To8Tests
    {
        /// <summary>
        /// The loading view counts as shown only while a DefaultLoadingView exists.
        /// </summary>
        static bool LoadingShown()
        {
            return Game.Find<DefaultLoadingView>() != null;
        }

        [Fact]
        public void Sample4_LoadingShowsOnEnterAfterTheAlertAndOnExit()
        {
            Game.Goto(SceneType.SampleTop);
            Assert.True(Game.Arrives(SceneType.Sample4_Loading, () =>
            {
                // The loading view has to appear while the scene is still being entered.
                SceneTransitionManager.GotoScene(SceneType.Sample4_Loading);
                Assert.True(Game.RunUntil(LoadingShown, 3f));
            }, 5f));
            Game.Wait(0.5f);
            // 0.5 s after arriving it is gone again.
            Assert.False(LoadingShown());

            Game.Tap("showLoadingButton");
            Game.Wait(1);
            // The button opens an alert first, and nothing loads until OK is pressed.
            Assert.False(LoadingShown());
            Game.Tap("OK");
            // The loading view must show within 1 s of OK and be gone after 2.5 s more.
            Assert.True(Game.RunUntil(LoadingShown, 1f));
            Game.Wait(2.5f);
            Assert.False(LoadingShown());

            // On exit the loading view shows and is still up 2 s later. The scene change follows
            // within 5 s.
            Assert.True(Game.Arrives(SceneType.SampleTop, () =>
            {
                Game.Back();
                Assert.True(Game.RunUntil(LoadingShown, 1f));
                Game.Wait(2);
                Assert.True(LoadingShown());
            }, 5f));
        }

        [Fact]
        public void Sample5_TutorialLeadsThroughMessagesThePopupAndItsAlert()
        {
            Game.Goto(SceneType.Sample5_Tutorial);
            // The tutorial is already running as soon as the scene is entered.
            Assert.True(TutorialManager.isRunning);
            // These messages must appear in this order, each within 2 s of the tap that ended the
            // one before.
            foreach (var start in new[] { "TutorialControllerクラスで", "ShowMessageAndWaitコルーチン", "メッセージの位置を移動", "ShowFocusメソッド", "HideFocusメソッド" })
            {
                Assert.True(Game.RunUntil(() => Game.TextOf("messageText").StartsWith(start), 2f), "message " + start);
                Game.Wait(0.5f);
                Game.Tap("tapScreenTrigger");
            }
            Game.Wait(1);
            var showPopupButton = PlayerHost.Find("showPopupButton");
            // The focused button is lifted into LiftUpContainer so it stays tappable above the
            // tutorial layer.
            Assert.Equal("LiftUpContainer", showPopupButton.transform.parent.name);

            Game.Tap("showPopupButton");
            Game.Wait(1);
            // After the tap, the button is back under the scene root.
            Assert.Equal("Sample5_Tutorial", showPopupButton.transform.parent.name);
            var popup = Game.Find<TutorialPopup>();
            Assert.True(UpperViewManager.ExistsInUpper(popup.gameObject));
            // Inside the popup, only its close button is lifted.
            Assert.Equal("LiftUpContainer", popup.closeButton.transform.parent.name);

            Game.Click(popup.closeButton.gameObject);
            Game.Wait(1);
            Assert.True(Game.Shows("アラート表示"));
            Game.Tap("OK");
            // The tutorial ends only after the alert's OK, within 5 s.
            Assert.True(Game.RunUntil(() => !TutorialManager.isRunning, 5f));
            Assert.False(UpperViewManager.ExistsInUpper(popup.gameObject));
            Game.Wait(1);
            // The tutorial container is removed once the tutorial has ended.
            Assert.Null(PlayerHost.Find("TutorialContainer"));
        }

        [Fact]
        public void Sample6_CenterToastsThenHeaderToastsOneAfterAnother()
        {
            Game.Goto(SceneType.Sample6_Toast);
            Assert.True(Game.RunUntil(() => Game.Shows("ToastManagerで、トースト通知を表示できます"), 2f));
            Assert.True(Game.RunUntil(() => Game.Shows("フレンドを追加しました！"), 6f));
            // The two center toasts are shown at the same time.
            Assert.True(Game.RunUntil(() => Game.Shows("メッセージを出している間も、背景のUIが操作可能なので") && Game.Shows("ポップアップでメッセージを出すよりも操作性が高いです"), 8f));
            Assert.True(Game.RunUntil(() => Game.Shows("プッシュ通知風に、画面上に表示させることもできます"), 5f));
            // Header toasts are stacked, so the next one waits while the current one shows.
            Assert.False(Game.Shows("こちらはメッセージをスタックし、順番に表示します"));
            Assert.True(Game.RunUntil(() => Game.Shows("こちらはメッセージをスタックし、順番に表示します"), 10f));
            // When the next header toast shows, the one before is already gone.
            Assert.False(Game.Shows("プッシュ通知風に、画面上に表示させることもできます"));
        }

        static PointerEventData Pointer(Vector2 position)
        {
            // The event has the left button and the given screen position, the form the input
            // components read.
            return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = position };
        }

        [Fact]
        public void Sample7_FlickLongTapDoubleTapAndThePinchPopup()
        {
            Game.Goto(SceneType.Sample7_Input);
            var flick = Game.Find<FlickInput>().gameObject;
            // A move from x 400 to 150 is 250 px left with a 10 px drift up, which counts as a
            // left flick.
            ExecuteEvents.Execute(flick, Pointer(new Vector2(400, 300)), ExecuteEvents.pointerDownHandler);
            Game.Wait(0.1f);
            ExecuteEvents.Execute(flick, Pointer(new Vector2(150, 310)), ExecuteEvents.pointerUpHandler);
            Assert.Equal("Left", Game.TextOf("flickResultText"));
            Game.Wait(0.6f);
            // The result text goes back to "Result" within 0.6 s.
            Assert.Equal("Result", Game.TextOf("flickResultText"));

            var longTap = Game.Find<LongTapButton>().gameObject;
            ExecuteEvents.Execute(longTap, Pointer(Vector2.zero), ExecuteEvents.pointerDownHandler);
            Game.Wait(0.7f);
            ExecuteEvents.Execute(longTap, Pointer(Vector2.zero), ExecuteEvents.pointerUpHandler);
            // The click that follows a long press must not turn the result into a normal tap.
            ExecuteEvents.Execute(longTap, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
            Assert.Equal("Long Tap", Game.TextOf("longTapResultText"));
            Game.Wait(0.6f);
            Game.Click(longTap);
            Assert.Equal("Normal Tap", Game.TextOf("longTapResultText"));

            var doubleTap = Game.Find<DoubleTapButton>().gameObject;
            Game.Click(doubleTap);
            Game.Click(doubleTap);
            // Two clicks with no wait between them count as a double tap.
            Assert.Equal("Double Tap", Game.TextOf("doubleTapResultText"));
            Game.Wait(0.6f);
            Game.Click(doubleTap);
            // A single click first shows "Result". "Normal Tap" comes only after 0.4 s, once no
            // second click has come.
            Assert.Equal("Result", Game.TextOf("doubleTapResultText"));
            Game.Wait(0.4f);
            Assert.Equal("Normal Tap", Game.TextOf("doubleTapResultText"));

            Game.Tap("showPinchPopupButton");
            Game.Wait(1);
            var popup = Game.Find<CyviRen.Sample7.PinchInputPopup>().gameObject;
            Assert.Equal(popup, UpperViewManager.GetCurrentModalObject());
            // Tapping the blocker outside the content closes the pinch popup.
            Game.Tap("tapBlocker");
            Game.Wait(1);
            Assert.False(UpperViewManager.ExistsInUpper(popup));
        }

        [Fact]
        public void Sample7_DragMovesThePinchContent()
        {
            Game.Goto(SceneType.Sample7_Input);
            Game.Tap("showPinchPopupButton");
            Game.Wait(1);
            var content = Game.Find<DragAndPinchContent>();
            var holder = content.gameObject;
            var target = Game.GetField<RectTransform>(content, "_target");

            ExecuteEvents.Execute(holder, Pointer(new Vector2(500, 900)), ExecuteEvents.pointerDownHandler);
            Game.Wait(0.1f);
            // A drag 192 px to the right must move the target right of x = 0.5.
            ExecuteEvents.Execute(holder, Pointer(new Vector2(692, 900)), ExecuteEvents.dragHandler);
            Game.Wait(0.1f);
            Assert.True(target.position.x > 0.5f, "dragged to " + target.position);
            ExecuteEvents.Execute(holder, Pointer(new Vector2(692, 900)), ExecuteEvents.pointerUpHandler);
            Game.Wait(0.1f);
            // The popup is closed so the game is left with no modal open.
            Game.Tap("tapBlocker");
            Game.Wait(1);
        }

        [Fact]
        public void Sample8_CountdownCountUpTypewriterAndTicker()
        {
            Game.Goto(SceneType.Sample8_Text);
            Assert.Equal("イベント終了まであと 00:04", Game.TextOf("timerText"));
            Game.Wait(4.6f);
            Assert.Equal("イベント終了まであと 00:09", Game.TextOf("timerText"));

            var count = int.Parse(Game.TextOf("animationText"));
            // The count-up is already past 1000 and must rise by at least 100 in one second.
            Assert.True(count > 1000);
            Game.Wait(1);
            Assert.True(int.Parse(Game.TextOf("animationText")) >= count + 100);

            Assert.True(Game.RunUntil(() => Game.TextOf("typewriterText") == "タイ", 2f));
            Assert.True(Game.RunUntil(() => Game.TextOf("typewriterText") == "タイプライター", 1f));
            // After the whole word, the typewriter starts over from its first character.
            Assert.True(Game.RunUntil(() => Game.TextOf("typewriterText") == "タ", 2f));

            Assert.Equal("これはティッカーです。テキストがこのように横に流れていきます。", Game.Find<SlideTickerText>().GetComponentInChildren<Text>().text);
            // The ticker moves on to its next text within 30 s.
            Assert.True(Game.RunUntil(() => Game.TextOf("text") == "テキストは複数指定可能です。", 30f));
        }
    }
}
