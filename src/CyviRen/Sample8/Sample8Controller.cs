/*
 * Demonstrates animated text components. Entering the scene sets up a repeating countdown, a
 * counter that grows by 100 every second, and a ticker with two strings. Appearing starts a
 * typewriter effect that replays one second after each finish.
 */
using System;
using System.Collections;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace CyviRen.Sample8
{
	public class Sample8Controller : SceneControllerBase
	{
		[SerializeField] private Button _backButton;
		[SerializeField] private CountdownTimerText _timerText;
		[SerializeField] private CountAnimationText _animationText;
		[SerializeField] private TypewriterText _typewriterText;
		[SerializeField] private SlideTickerText _tickerText;

		public override IEnumerator OnEnterScene()
		{
			_backButton.onClick.AddListener(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.SampleTop);
			});

			_timerText.stringFormat = "イベント終了まであと {0}";
			_timerText.SetRestSecond(5, true);
			// The first countdown runs 5 seconds, and each timeout restarts it at 10 seconds, so
			// it keeps cycling.
			_timerText.onTimeOut.AddListener(() =>
			{
				_timerText.SetRestSecond(10, true);
			});
			
			_animationText.SetValueImmediate(1000);
			// Starting from 1000, the value is 1100 after one second and 1200 after two. AddTo
			// stops the interval when this component is destroyed.
			Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
			{
				_animationText.AddValue(100);
			}).AddTo(this);
			
			_tickerText.SetText(new []{"これはティッカーです。テキストがこのように横に流れていきます。", "テキストは複数指定可能です。"});

			yield break;
		}

		public override IEnumerator OnAppearScene()
		{
			// The listener is added before the first Play, so the first finish also schedules a
			// replay.
			_typewriterText.onFinished.AddListener(() =>
			{
				Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
				{
					// 再生が終わったので、再生し直してみます
					_typewriterText.Play();
				}).AddTo(this);
			});
			_typewriterText.Play();
			
			yield break;
		}
	}
}
