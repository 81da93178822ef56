/*
 * Shows the gauge value as an Image's fillAmount. Images whose type is not Filled are left
 * unchanged.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	[ExecuteInEditMode]
	public class FilledGauge : GaugeBase<Image>
	{
		protected override void UpdateGauge(Image gaugeObj, float value)
		{
			if (gaugeObj.type != Image.Type.Filled) {	// 意味的にImageタイプがFilledではない場合は何もしない
				return;
			}
			gaugeObj.fillAmount = value;
		}
	}
}
