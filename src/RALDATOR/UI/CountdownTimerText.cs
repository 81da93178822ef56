/*
 * Shows a countdown in the Text on the same object as minutes and seconds or hours, minutes and
 * seconds, optionally wrapped in an outer format. SetRestSecond starts the count. Each Update
 * subtracts the frame time and copies the remaining seconds into a reactive property. When the
 * time reaches zero the count stops and the timeout event fires. Time that passes while the
 * application is paused is subtracted on resume, using real time since startup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace RALDATOR.UI
{
	[RequireComponent(typeof(Text))]
	public class CountdownTimerText : MonoBehaviour
	{
		#region enum
		public enum CountdownTimerType
		{
			MM_SS,
			HH_MM_SS,
			M_SS,
			H_MM_SS,
			HH_MM,
		}
		#endregion
		
		#region factor
		[SerializeField] private CountdownTimerType _timerType;
		[SerializeField] private string _stringFormat;
		[SerializeField] private string _timerFormat;
		/// <summary>
		/// When true, one second is subtracted before rounding up, so the label changes at the
		/// start of each second rather than at its end.
		/// </summary>
		[SerializeField] private bool _showFloorTime = true;
		[SerializeField] private UnityEvent _onTimeOut = new UnityEvent();
		#endregion
		
		#region member
		private double _restSecond;
		private bool _countDownFlag;
		private float _pausedTime;
		private Text _text;
		private ReactiveProperty<float> _reactRestSecond = new ReactiveProperty<float>();
		#endregion

		#region property
		public UnityEvent onTimeOut {
			get {
				return _onTimeOut;
			}
		}
		private Text text {
			get {
				if (_text == null)
					_text = GetComponent<Text>();

				return _text;
			}
		}
		public float restSecond {
			get {
				return (float)_restSecond;
			}
		}
        public ReactiveProperty<float> reactRestSecond {
            get { return _reactRestSecond; }
        }
        public CountdownTimerType timerType {
			set {
				_timerType = value;
			}
		}
		public string stringFormat {
			get {
				return _stringFormat;
			}
			set {
				if (!value.Contains("{0}"))
				{
					Debug.LogError("stringFormat must contain \"{0}\".");
					_stringFormat = null;
				}
				else
					_stringFormat = value;
			}
		}
		public string timerFormat {
			get {
				return _timerFormat;
			}
			// Checks against the current timer type, so set timerType first. A format that fails
			// the check is cleared, and the built-in default is used instead.
			set {
				switch (_timerType)
				{
				case CountdownTimerType.MM_SS:
				case CountdownTimerType.M_SS:
				case CountdownTimerType.HH_MM:
					if (!value.Contains("{0") || !value.Contains("{1")) {
						Debug.LogError("stringFormat must contain \"{0 {1\".");
						_timerFormat = null;
					} else {
						_timerFormat = value;
					}
					break;

				case CountdownTimerType.HH_MM_SS:
				case CountdownTimerType.H_MM_SS:
					if (!value.Contains("{0") || !value.Contains("{1") || !value.Contains("{2")) {
						Debug.LogError("stringFormat must contain \"{0 {1 {2\".");
						_timerFormat = null;
					} else {
						_timerFormat = value;
					}
					break;
				}
			}
		}
		#endregion

		#region public method
		public void SetRestSecond(float restSecond, bool countDownFlag = true)
		{
			_restSecond = restSecond;
			// Counting only starts for a positive time. With zero or less the label is drawn, but
			// the timeout never fires.
			_countDownFlag = countDownFlag && restSecond > 0;

			UpdateLabel();
		}
		#endregion
		
		#region private method
		private void UpdateLabel()
		{
			var fl = _showFloorTime ? 1d : 0;
			
			// For example, with 59.5 s left and floor time on, ceil(58.5) is 59 and shows 00:59.
			// With it off, ceil(59.5) is 60 and shows 01:00. Negative results are clamped to 0.
			var total = (int)Math.Max(0, Math.Ceiling(_restSecond - fl));
			var timer = String.Empty;

			var format = String.Empty;

			switch (_timerType)
			{
			case CountdownTimerType.MM_SS:
			case CountdownTimerType.M_SS:
				var ss = total % 60;
				// Minutes do not wrap at 60 in these types, so 3725 s shows as 62:05.
				var mm = (int)(total / 60f);
				format = _timerType == CountdownTimerType.M_SS
					? (String.IsNullOrEmpty(_timerFormat) ? "{0}:{1:D2}" : _timerFormat)
					: (String.IsNullOrEmpty(_timerFormat) ? "{0:D2}:{1:D2}" : _timerFormat);
				timer = String.Format(format, mm, ss);
				break;

			case CountdownTimerType.HH_MM_SS:
			case CountdownTimerType.H_MM_SS:
				ss = total % 60;
				// Minutes wrap at 60 here. For example, 3725 s gives 1 h, 2 min and 5 s.
				mm = (int)(total / 60f) % 60;
				var hh  = (int)(total / 3600f);
				format = _timerType == CountdownTimerType.H_MM_SS
					? (String.IsNullOrEmpty(_timerFormat) ? "{0}:{1:D2}:{2:D2}" : _timerFormat)
					: (String.IsNullOrEmpty(_timerFormat) ? "{0:D2}:{1:D2}:{2:D2}" : _timerFormat);
				timer = String.Format(format, hh, mm, ss);
				break;

			case CountdownTimerType.HH_MM:
				// Seconds are dropped, so the shown minute only changes once a whole minute has
				// passed.
				mm = (int)(total / 60f) % 60;
				hh = (int)(total / 3600f);
				format = String.IsNullOrEmpty(_timerFormat) ? "{0:D2}:{1:D2}" : _timerFormat;
				timer = String.Format(format, hh, mm);
				break;
			}
			
			if (!String.IsNullOrEmpty(_stringFormat))
				text.text = String.Format(_stringFormat, timer);
			else
				text.text = timer;
		}
		
		private void elapseTime(double deltaTime)
		{
			if (!_countDownFlag)
				return;

			if (_restSecond > 0)
			{
				//カウントダウン
				_restSecond -= deltaTime;
				UpdateLabel();

				// The timeout fires in the same frame that the time crosses zero. The label drawn
				// just before is clamped by UpdateLabel, so it never shows a negative time.
				if (_restSecond <= 0)
				{
					_restSecond = 0;
					_countDownFlag = false;
					_onTimeOut.Invoke();
				}
			}
		}
		#endregion

		#region MonoBehaviour Method
		void Update()
		{
			elapseTime( Time.deltaTime );
			// This is set every frame, even when not counting. ReactiveProperty only notifies its
			// subscribers when the value actually changes.
			_reactRestSecond.Value = (float) _restSecond;
		}
		
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
				_pausedTime = Time.realtimeSinceStartup;
			else 
			{
				var currentTime = Time.realtimeSinceStartup;
				// A zero _pausedTime means no pause has been recorded. The paused span goes
				// through elapseTime, so a long pause can fire the timeout as soon as the app
				// resumes.
				if (_pausedTime > 0)
					elapseTime(currentTime - _pausedTime);
			}
		}
		#endregion
	}
}
