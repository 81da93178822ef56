/*
 * Shows the gauge value by setting the sizeDelta of a Sliced or Tiled image along one axis to
 * _gaugeSize × value. A sliced sprite needs at least its two opposing borders (left + right, or
 * bottom + top, from Sprite.border) to draw correctly. Smaller nonzero sizes are therefore raised
 * to that total when _showNearbyZero is set, and are otherwise drawn with alpha 0.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	/// <summary>
	/// ゲージのImageのSpirteにSlicedのテクスチャを割り当てで利用.
	/// </summary>
	[ExecuteInEditMode]
	public class SlicedGauge : GaugeBase<Image>
	{
		/// <summary>
		/// リサイズ方向.
		/// </summary>
		protected enum Direction
		{
			Horizontal,
			Vertical
		}

		[SerializeField, Tooltip("ゲージが変化する方向")]
		protected Direction _resizeDirection;

		[SerializeField, Tooltip("ゲージ基礎サイズ")]
		protected Vector2 _gaugeSize;

		[SerializeField, Tooltip("ゲージのBorder部分に対して近くなってもゼロにしない")]
		protected bool _showNearbyZero = true;

		/// <summary>
		/// ゲージの状態を更新.
		/// </summary>
		protected override void UpdateGauge(Image gaugeObj, float value)
		{
			// Image.Type が Sliced、Tiledに設定されているImageオブジェクトに対応するリソースのみ利用できる.
			var imageType = gaugeObj.type;
			if (imageType != Image.Type.Sliced && imageType != Image.Type.Tiled) {	// 意味的にImageタイプがSliced、Tiled以外の場合
				return;
			}
			// 過度にBorder部分の領域を超えてしまったら消す.
			switch (_resizeDirection)
			{
			case Direction.Horizontal:
				var widthBorder = gaugeObj.sprite.border;
				var horizontalValue = _gaugeSize.x * value;
				var horizontalThresholdValue = widthBorder.x + widthBorder.z;
				if (_showNearbyZero && value > 0 && horizontalValue < horizontalThresholdValue) {
					// With width 200, borders of 10 + 10 and a value of 0.05, the width of 10 is
					// raised to 20 and stays visible. Without the flag it stays 10 with alpha 0.
					horizontalValue = horizontalThresholdValue;
				}
				gaugeObj.rectTransform.sizeDelta = new Vector2(horizontalValue, _gaugeSize.y);
				// A value of 0 gives size 0, which is below any positive border total and is
				// hidden. With no borders the image stays visible.
				gaugeObj.SetAlpha(horizontalThresholdValue <= horizontalValue ? 1 : 0);
				break;

			case Direction.Vertical:
				var heightBorder = gaugeObj.sprite.border;
				var verticalValue = _gaugeSize.y * value;
				var verticalThresholdValue = heightBorder.y + heightBorder.w;
				if (_showNearbyZero && value > 0 && verticalValue < verticalThresholdValue) {
					verticalValue = verticalThresholdValue;
				}
				gaugeObj.rectTransform.sizeDelta = new Vector2(_gaugeSize.x, verticalValue);
				gaugeObj.SetAlpha(verticalThresholdValue <= verticalValue ? 1 : 0);
				break;
			}
		}
	}
}
