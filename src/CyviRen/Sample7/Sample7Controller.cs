/*
 * Demonstrates custom input components. The scene controller hooks flick, long-tap, double-tap and
 * pinch-popup controls, writes each recognized gesture into a result label, and resets that label
 * to "Result" half a second later. PinchInputPopup is a modal popup that hides itself when
 * OnTapBackground is called.
 */
using System;
using System.Collections;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace CyviRen.Sample7
{
	public class PinchInputPopup : PopupBase, IModalView
	{
		// 背景をタップしたらポップアップを非表示にする
		public void OnTapBackground()
		{
			HideSelf();
		}
	}

	public class Sample7Controller : SceneControllerBase
	{
		[Header("Button"), SerializeField] private Button _backButton;
		
		[Header("Flick"), SerializeField] private FlickInput _flickInput;
		[SerializeField] private Text _flickResultText;

		[Header("Long Tap"), SerializeField] private LongTapButton _longTapButton;
		[SerializeField] private Text _longTapResultText;

		[Header("Double Tap"), SerializeField] private DoubleTapButton _doubleTapButton;
		[SerializeField] private Text _doubleTapResultText;

		[Header("Drag And Pinch"), SerializeField] private Button _showPinchPopupButton;
		[SerializeField] private PinchInputPopup _pinchInputPopup;

		public override IEnumerator OnEnterScene()
		{
			_backButton.onClick.AddListener(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.SampleTop);
			});
			_flickInput.onFlick.AddListener(direction =>
			{
				ShowResult(_flickResultText,  direction.ToString());
			});

			// The same button raises both a normal tap and a long tap, so each handler writes a
			// different label into the shared result text.
			_longTapButton.onClick.AddListener(() =>
			{
				ShowResult(_longTapResultText, "Normal Tap");
			});
			_longTapButton.onLongTap.AddListener(() =>
			{
				ShowResult(_longTapResultText, "Long Tap");
			});

			_doubleTapButton.onClick.AddListener(() =>
			{
				ShowResult(_doubleTapResultText, "Normal Tap");
			});
			_doubleTapButton.onDoubleTap.AddListener(() =>
			{
				ShowResult(_doubleTapResultText, "Double Tap");
			});

			_showPinchPopupButton.onClick.AddListener(() =>
			{
				UpperViewManager.Show(_pinchInputPopup.gameObject, UpperViewMode.Popup, UpperViewLayer.Popup);
			});

			yield break;
		}

		private void ShowResult(Text target, string message)
		{
			target.text = message;

			// Each call starts its own 500 ms timer, so an earlier timer can reset a newer result
			// early. For example, taps at 0 ms and 400 ms reset the text at 500 ms. AddTo(this)
			// disposes the subscription when this component is destroyed.
			Observable.Timer(TimeSpan.FromMilliseconds(500)).Subscribe(_ =>
			{
				target.text = "Result";
			}).AddTo(this);
		}
	}
}
