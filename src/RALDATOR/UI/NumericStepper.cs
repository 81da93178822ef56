/*
 * Integer stepper that shows a value in a Text and changes it by fixed gains from configured
 * buttons. Every change, whether from a setter, a button or a new bound, stages a value in
 * _nextValue and goes through Repaint. Repaint clamps the value and commits it, fires
 * onChangeValue only if the value changed, redraws the label and refreshes which buttons can be
 * pressed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class NumericStepper : MonoBehaviour
	{
		[SerializeField]
		private Text text;
		[Serializable]
		public struct ButtonInfo
		{
			public Button button;
			public int gain;
		}
		[SerializeField]
		private ButtonInfo[] _buttonInfoList;

		[SerializeField]
		private int _currentValue;

		[SerializeField]
		private int _minValue;
	
		[SerializeField]
		private int _maxValue;

		[SerializeField]
		private string _stringFormat;
		
		private int _nextValue;
		
		[SerializeField]
		private bool _interactable = true;

		[SerializeField]
		private UnityEventInt _onChangeValue = new UnityEventInt();
		public UnityEventInt onChangeValue { get { return _onChangeValue; } }
		
		public bool interactable
		{
			get { return _interactable; }
			set
			{
				_interactable = value;
				Repaint();
			}
		}

		public int currentValue
		{
			get { return _currentValue; }
			set
			{
				_nextValue = value;
				Repaint();
			}
		}

		public int minValue
		{
			get { return _minValue; }
			set
			{
				_minValue = value;
				Repaint();
			}
		}

		public int maxValue
		{
			get { return _maxValue; }
			set
			{
				_maxValue = value;
				Repaint();
			}
		}

		public string stringFormat
		{
			get { return _stringFormat; }
			set
			{
				// A format without the {0} placeholder is rejected and cleared, so the label falls
				// back to the plain number.
				if (!value.Contains("{0}"))
				{
					Debug.LogError("stringFormat must contain \"{0}\".");
					_stringFormat = null;
				}
				else
				{
					_stringFormat = value;
				}
				Repaint();
			}
		}

		private void Awake()
		{
			foreach (var buttonInfo in _buttonInfoList)
			{
				buttonInfo.button.onClick.AddListener(() =>
				{
					currentValue += buttonInfo.gain;
				});
			}
			// Seeds the staged value from the serialized one, so the first Repaint fires no event
			// unless clamping changes the value.
			_nextValue = _currentValue;
			Repaint();
		}

		/// <summary>
		/// Sets the value and both bounds before one Repaint, so there are no intermediate clamps
		/// against half-updated bounds.
		/// </summary>
		public void InitValues(int current, int min, int max)
		{
			_currentValue = current;
			_nextValue = current;
			_minValue = min;
			_maxValue = max;
			Repaint();
		}

		private void Repaint()
		{
			// For example, with a range of 0..10, a value of 9 and a +5 button, the staged 14 is
			// clamped to 10, the event reports 10, and the +5 button is then disabled.
			_nextValue = Mathf.Clamp(_nextValue, _minValue, _maxValue);

			if (_nextValue != _currentValue)
			{
				_currentValue = _nextValue;
				onChangeValue.Invoke(_currentValue);
			}
			
			if (!string.IsNullOrEmpty(_stringFormat))
			{
				text.text = string.Format(_stringFormat, _currentValue);
			}
			else
			{
				text.text = _currentValue.ToString();
			}

			foreach (var buttonInfo in _buttonInfoList)
			{
				UpdateButtonInteractable(buttonInfo);
			}
		}

		private void UpdateButtonInteractable(ButtonInfo info)
		{
			if (!_interactable)
			{
				info.button.interactable = false;
				return;
			}

			// A button is disabled at the bound it moves toward. A zero gain never reaches a
			// bound, so that button stays pressable.
			if (info.gain > 0)
			{
				info.button.interactable = _currentValue < _maxValue;
			}
			else if (info.gain < 0)
			{
				info.button.interactable = _currentValue > _minValue;
			}
			else
			{
				info.button.interactable = true;
			}
		}
	}
}
