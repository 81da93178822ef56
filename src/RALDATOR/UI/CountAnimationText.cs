/*
 * Animates an integer shown in the Text on the same object by moving a float value toward a target
 * each frame and writing out its truncated integer. SetValue and AddValue set a new target and
 * record the current value as the start, so each frame's step is a fixed share of the whole gap.
 * SetValueImmediate jumps straight to the value. Update stops stepping once the truncated current
 * value equals the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	[RequireComponent(typeof(Text))]
	public class CountAnimationText : MonoBehaviour
	{
		#region factor
		[SerializeField] private DurationType _durationType;
		/// <summary>
		/// With FrameCount the gap is split into this many equal steps. For example, going from 0
		/// to 130 over 13 frames moves 10 per frame.
		/// </summary>
		[SerializeField, Range(1f, 600f)] private int _countUpFrame = 13;
		[SerializeField, Range(0.01f, 10f)] private float _countUpSeconds = 0.5f;
		[SerializeField] private bool _countUpEveryFrame;
		[SerializeField] private string _stringFormat;
		#endregion

		#region member
		private float _currentValue;
		private int _startValue;
		private int _afterValue;
		private Text _text;
		#endregion
		
		#region enum
		private enum DurationType { FrameCount, Second, }
		#endregion

		#region properpty
		private Text text {
			get {
				if (_text == null)
					_text = GetComponent<Text>();

				return _text;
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
		#endregion

		#region private method
		private void Update()
		{
			if ((int)_currentValue == _afterValue)
				return;

			var v = 0f;
			if (_durationType == DurationType.FrameCount)
				v = (float)(_afterValue - _startValue) / _countUpFrame;
			else if (_durationType == DurationType.Second)
				v = (_afterValue - _startValue) * Time.deltaTime / _countUpSeconds;

			// Forces a step of at least one unit so small gaps still change the shown integer
			// every frame. For example, 0 to 5 over 13 frames gives about 0.38 per frame, which
			// becomes 1.
			if (_countUpEveryFrame)
			{
				if (v > 0 && v < 1f)
					v = 1f;
				else if (v < 0 && v > -1f)
					v = -1f;
			}

			// Lands exactly on the target when the remaining distance is within one step, so the
			// value never overshoots.
			if (Math.Abs(_afterValue - _currentValue) <= Math.Abs(v))
				_currentValue = _afterValue;
			else
				_currentValue += v;

			Repaint();
		}
		#endregion

		#region public method
		public void SetValue(int value)
		{
			_startValue = (int)_currentValue;
			_afterValue = value;
		}
		public void AddValue(int value)
		{
			// Adds to the target, not to the value on screen, so repeated calls during an
			// animation add up.
			SetValue(_afterValue + value);
		}
		public void SetValueImmediate(int value)
		{
			_currentValue = value;
			_startValue = value;
			_afterValue = value;
			Repaint();
		}

		private void Repaint()
		{
			if (!String.IsNullOrEmpty(_stringFormat))
				text.text = String.Format(_stringFormat, (int)_currentValue);
			else
				text.text = ((int)_currentValue).ToString();
		}
		#endregion
	}
}
