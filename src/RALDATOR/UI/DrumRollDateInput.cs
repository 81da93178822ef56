/*
 * Combines three drum-roll number inputs into a year/month/day picker that reports complete dates.
 * A change to the year or month rebuilds the day range for that month before the date is
 * recomputed. onChangeValue fires only when the composed date differs from the stored one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	public class DrumRollDateInput : MonoBehaviour
	{
		[SerializeField]
		private DrumRollNumberInput _yearInput;
		[SerializeField]
		private DrumRollNumberInput _monthInput;
		[SerializeField]
		private DrumRollNumberInput _dayInput;

		private DateTime _currentDate;
		public DateTime currentDate { get { return _currentDate; } }

		[Serializable]
		public class ChangeDateEvent : UnityEvent<DateTime> { }

		[SerializeField]
		private ChangeDateEvent _onChangeValue = new ChangeDateEvent();
		public ChangeDateEvent onChangeValue { get { return _onChangeValue; } }

		private bool _initEvent;

		/// <summary>
		/// Resets to January 1 of initialYear. Listeners are attached only on the first call, so
		/// calling Init again does not duplicate events.
		/// </summary>
		public void Init(int minYear, int maxYear, int initialYear)
		{
			_currentDate = new DateTime(initialYear, 1, 1);
			
			_yearInput.SetRange(minYear, maxYear, initialYear, true);
			_monthInput.SetRange(1, 12, 1, true);
			_dayInput.SetRange(1, DateTime.DaysInMonth(initialYear, 1), 1, true);
			
			if ( !_initEvent ){
				_initEvent = true;
				_yearInput.onValueChanged.AddListener(_ =>
				{
					UpdateDay(_yearInput.currentValue, _monthInput.currentValue);
					ChangeDate();
				});
				_monthInput.onValueChanged.AddListener(_ =>
				{
					UpdateDay(_yearInput.currentValue, _monthInput.currentValue);
					ChangeDate();
				});
				_dayInput.onValueChanged.AddListener(_ =>
				{
					ChangeDate();
				});
			}
		}

		private void UpdateDay(int year, int month)
		{
			int currentDay = _dayInput.currentValue;
			int maxDay = DateTime.DaysInMonth(year, month);
			// Keeps the chosen day valid: for example, a day of 31 becomes 28 when switching to
			// February 2023.
			currentDay = Mathf.Clamp(currentDay, 1, maxDay);

			_dayInput.SetRange(1, maxDay, currentDay, false);
		}

		private void ChangeDate()
		{
			int year = _yearInput.currentValue;
			int month = _monthInput.currentValue;
			int day = _dayInput.currentValue;

			if (year <= 0 || month <= 0 || day <= 0)
				return;
			// This can be reached twice for one change, because the SetRange call in UpdateDay can
			// fire the day input's own event. The check keeps it to one event per new date.
			if (_currentDate.Year == year && _currentDate.Month == month && _currentDate.Day == day)
				return;

			_currentDate = new DateTime(_yearInput.currentValue, _monthInput.currentValue, _dayInput.currentValue);
			onChangeValue.Invoke(_currentDate);
		}
	}
}
