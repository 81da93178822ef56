/*
 * Shows a 0–1 gauge value by moving a RectTransform's anchorMax along one axis and hides the
 * object at exactly 0. GaugeBase calls UpdateGauge for its current, up and down gauges.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	[ExecuteInEditMode]
	public class AnchorGauge : GaugeBase<RectTransform>
	{
		protected enum Direction
		{
			Horizontal,
			Vertical
		}

		[SerializeField]
		protected Direction _resizeDirection;

		protected override void UpdateGauge(RectTransform gaugeObj, float value)
		{
			// 見せない方がいいパターンもありそうなので一旦非表示.
			if (value == 0) {
				gaugeObj.gameObject.SetActive(false);
				return;
			}
			gaugeObj.gameObject.SetActive(true);
			// A value of 0.4 gives anchorMax (0.4, 1) or (1, 0.4). Only the chosen axis follows
			// the value, and the other stays at full.
			switch (_resizeDirection)	// 見た目上の増減方向（Min→Maxの方向）によってanchorMaxを設定する.
			{
			case Direction.Horizontal:
				gaugeObj.anchorMax = new Vector2(value, 1);
				break;
			case Direction.Vertical:
				gaugeObj.anchorMax = new Vector2(1, value);
				break;
			}
		}
    }
}
