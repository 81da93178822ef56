/*
 * Drives a scripted tutorial as a coroutine whose progress is gated by a phase value that other
 * code advances. PlayTutorial starts the tutorial and its overlay, then waits until GotoStartPhase
 * supplies the popup button and sets the phase to Start. It then shows messages, focus and arrows,
 * and waits for the first click on that button. Next it waits until GotoShowPopupPhase supplies
 * the popup, guides the user to the popup's close button, shows an alert, hides the popup and ends
 * the tutorial. Each Goto method stores its object before changing the phase, so the coroutine
 * finds the object set when it sees the new phase.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UniRx;

namespace CyviRen.Sample5
{
	public class TutorialScenario : MonoBehaviour
	{
		/// <summary>
		/// The declaration order Ready, Start, ShowPopup matters, because PlayTutorial compares
		/// phases with &lt; to decide how long to wait.
		/// </summary>
		private enum Phase
		{
			Ready,
			Start,
			ShowPopup
		}

		// イベントハンドラ側からトリガーとして使用されます
		private Button _showPopupButton;
		private TutorialPopup _tutorialPopup;

		private Phase _phase = Phase.Ready;

		/// <summary>
		/// チュートリアルの冒頭シーンにすすむ
		/// </summary>
		/// <param name="showPopupButton">ポップアップを表示するボタン</param>
		public void GotoStartPhase(Button showPopupButton)
		{
			_showPopupButton = showPopupButton;
			_phase = Phase.Start;
		}

		/// <summary>
		/// ポップアップ表示中のシーンにすすむ
		/// </summary>
		/// <param name="tutorialPopup">TutorialPopup</param>
		public void GotoShowPopupPhase(TutorialPopup tutorialPopup)
		{
			_tutorialPopup = tutorialPopup;
			_phase = Phase.ShowPopup;
		}

		/// <summary>
		/// チュートリアルを実行します
		/// </summary>
		public IEnumerator PlayTutorial()
		{
			// チュートリアル開始
			TutorialManager.StartTutorial();

			// チュートリアル全体を占有するようオーバーレイを有効化
			TutorialManager.ShowOverlay();

			// This is polled every frame. If GotoShowPopupPhase was called first, the phase is
			// already past Start and the wait ends as well.
			yield return new WaitWhile(() => _phase < Phase.Start);
			
			// This is false when the phase went straight from Ready to ShowPopup, in which case
			// the whole button walkthrough is skipped.
			if (_phase == Phase.Start)
			{
				yield return TutorialManager.ShowMessageAndWait(new TutorialMessageInfo[]
				{
					new TutorialMessageInfo("TutorialControllerクラスで、\nチュートリアル制御用の処理が一通り実装されています。"),
					new TutorialMessageInfo("ShowMessageAndWaitコルーチン：\nこのようにメッセージを表示し、画面をタップするまで待機します。"),
					new TutorialMessageInfo("メッセージの位置を移動させることも可能です。\nタイトルやキャラ絵などをメッセージウィンドウに追加したい場合は、\nTutorialMessageViewクラスをカスタマイズしてください。", new Vector2(0, 200))
				});

				// フォーカスを当てる
				TutorialManager.ShowFocus(new Vector2(0, -240), new Vector2(320, 320), TutorialFocusShape.Circle, false);

				// 矢印を表示する
				TutorialManager.ShowArrow(new Vector2(-150, -240), TutorialArrowDirection.Right);

				yield return TutorialManager.ShowMessageAndWait(new TutorialMessageInfo[]
				{
					new TutorialMessageInfo("ShowFocusメソッド：\n指定した位置にフォーカスを当てます。\nShowArrowメソッド：\n指定した位置・向きに矢印を表示します。",new Vector2(0,200))
				});

				// 演出を元に戻す
				TutorialManager.HideFocus(false);
				TutorialManager.HideArrow();

				yield return TutorialManager.ShowMessageAndWait(new TutorialMessageInfo[]
				{
					new TutorialMessageInfo("HideFocusメソッド：\nフォーカスを解除します。\nHideArrowメソッド：\n矢印を非表示にします。",new Vector2(0,200))
				});

				{
					// ボタンにフォーカスを当てる
					Vector2 buttonPosition = _showPopupButton.transform.GetRelativePositionFromCanvas();
					// The 400 by 160 rectangle is centered on the button's canvas position, and
					// the arrow below is drawn 45 units above that point, pointing down.
					TutorialManager.ShowFocus(buttonPosition, new Vector2(400, 160), TutorialFocusShape.Rectangle, false);
					
					// ボタンを指し示す矢印を表示する
					TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y + 45), TutorialArrowDirection.Down);

					TutorialManager.ShowMessage(new TutorialMessageInfo("LiftUpObjectメソッド：\n指定したオブジェクトをタップ可能にできます。\n元に戻すときは、LiftDownObjectメソッドを呼び出して下さい。", new Vector2(0, 200)));
					TutorialManager.LiftUpObject(_showPopupButton.gameObject, false, true);

					// ボタンがクリックされるまで待つ
					yield return _showPopupButton.OnClickAsObservable().First().ToYieldInstruction();

					// This undoes the lift, focus, arrow and message set up before the click, so
					// the popup phase starts from a clear screen.
					TutorialManager.LiftDownObject(_showPopupButton.gameObject);
					TutorialManager.HideFocus(false);
					TutorialManager.HideArrow();
					TutorialManager.HideMessage();
				}
			}
			
			// After this wait the phase can only be ShowPopup, so the popup section runs once
			// GotoShowPopupPhase has stored the popup.
			yield return new WaitWhile(() => _phase < Phase.ShowPopup);
			
			// ポップアップが表示されたタイミング
			if (_phase == Phase.ShowPopup)
			{
				Button closeButton = _tutorialPopup.closeButton;
				Vector2 buttonPosition = closeButton.transform.GetRelativePositionFromCanvas();
				TutorialManager.ShowFocus(buttonPosition, new Vector2(240, 240), TutorialFocusShape.Circle, false);

				// ボタンを指し示す矢印を表示する
				TutorialManager.ShowArrow(new Vector2(buttonPosition.x, buttonPosition.y + 45), TutorialArrowDirection.Down);
				TutorialManager.LiftUpObject(closeButton.gameObject, false, true);
				
				// ボタンがクリックされるまで待つ
				yield return closeButton.OnClickAsObservable().First().ToYieldInstruction();
				
				TutorialManager.LiftDownObject(closeButton.gameObject);
				TutorialManager.HideFocus(false);
				TutorialManager.HideArrow();

				// チュートリアルの確認のためのアラート
				yield return AlertManager.ShowConfirmAlertAndWait("アラート表示", "アラートはチュートリアルより上位レイヤーに配置されます。\nチュートリアルによるタップ制限の影響を受けません。");

				bool closePopup = false;
				// Hide reports completion through the callback. WaitUntil polls the flag, so the
				// tutorial ends only after the popup is hidden.
				UpperViewManager.Hide(_tutorialPopup.gameObject, () => closePopup = true, true);
				yield return new WaitUntil(() => closePopup);
			}
			
			// チュートリアル終了メッセージの表示後に非表示にする
			yield return TutorialManager.EndTutorialAndWait();
			// This runs only after EndTutorialAndWait has finished.
			TutorialManager.DestroyAll();
		}
	}
}
