/*
 * Drum-roll picker over a contiguous integer range, with one cell per value, positioned by a
 * ScrollSnapper on its y index. The selected value follows that index whenever a snap starts, and
 * each update is announced through onValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	public class DrumRollNumberInput : LayoutGroupItemLister<DrumRollNumberCell, int>
	{
		[SerializeField]
		protected ScrollSnapper _snapper;

		protected int _currentValue;
		protected int _minValue;
		protected int _maxValue;

		public int currentValue { get { return _currentValue; } }

		[SerializeField]
		protected UnityEventInt _onValueChanged = new UnityEventInt();
		public UnityEventInt onValueChanged { get { return _onValueChanged; } }

		protected override void OnCreateCell(DrumRollNumberCell cell) { }

		protected override void Init()
		{
			base.Init();

			// The index border keeps the snapper within the maxIndexRange set by SetRange.
			_snapper.enableIndexBorder = true;
			_snapper.onStartSnap.AddListener(_ => UpdateCurrentValue());
		}

		public void SetRange(int minValue, int maxValue, int currentValue, bool immediate)
		{
			InitIfNeeded();

			_currentValue = Mathf.Clamp(currentValue, minValue, maxValue);
			
			// The cell list is rebuilt only when the bounds change. A range of 1..31 gives 31
			// cells at indices 0 to 30.
			if (_minValue != minValue || _maxValue != maxValue)
			{
				_minValue = minValue;
				_maxValue = maxValue;

				List<int> list = Enumerable.Range(_minValue, _maxValue - _minValue + 1).ToList();
				_snapper.maxIndexRange = new Vector2(0, list.Count - 1);
				SetItemList(list);
			}

			var snapTo = GetCellList().FindIndex(cell => cell.currentData == _currentValue);

			_snapper.UpdateSnapIndex(0, snapTo, immediate);

			UpdateCurrentValue();
		}

		private void UpdateCurrentValue()
		{
			int target = (int) _snapper.GetSnappingIndex().y;
			var cell = GetCellByIndex(target);
			// Only an active cell updates the value, and the value is clamped into range again
			// before the event.
			if (cell != null && cell.gameObject.activeInHierarchy)
			{
				_currentValue = Mathf.Clamp(cell.currentData, _minValue, _maxValue);
				_onValueChanged.Invoke(_currentValue);
			}
		}
	}
}
