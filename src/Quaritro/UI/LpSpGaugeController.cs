/*
 * Shows LP or SP from player data every frame: a current/max text, a mm:ss countdown that reads
 * "Max" when full, and a row of sliced gauges. mode picks which pair of values is read. dontUpdate
 * stops the per-frame refresh so SetValue can be driven from outside. OnButton opens a recovery
 * item dialog for the same mode and passes onRecover through.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Quaritro.Common;
using RALDATOR.UpperView;
using RALDATOR.UI;

namespace Quaritro.UI
{
	public sealed class LpSpGaugeController : MonoBehaviour
	{
		[SerializeField] private RecoveryItemDialog pfRecoveryItemDialog = null;
		[SerializeField] private List<SlicedGauge> sliders = null;
		[SerializeField] private Text vlPoint = null;
		[SerializeField] private Text vlTime = null;

		[SerializeField] private bool dontUpdate = false;
		[SerializeField] private RecoveryItemDialog.Mode mode = RecoveryItemDialog.Mode.LP;
		public UnityEngine.Events.UnityAction onRecover {private get; set;}

		void Update()
		{
			if (this.dontUpdate) return;

			var playerData = ContentsDataManager.Instance.playerData;

			if(playerData == null) return;

			switch (this.mode)
			{
				case RecoveryItemDialog.Mode.LP:
					// Shown time is max_recovery_time modulo recovery_time: 700 and 300 display
					// 100 formatted as mm:ss.
					this.vlTime.text = (playerData.lp.current >= playerData.max_lp) ? "Max" : StringUtil.ConvertTimeFormatToMMSS(playerData.lp.max_recovery_time % playerData.lp.recovery_time);
					this.SetValue(playerData.lp.current, playerData.max_lp);
					break;
				case RecoveryItemDialog.Mode.SP:
					this.vlTime.text = (playerData.sp.current >= playerData.max_sp) ? "Max" : StringUtil.ConvertTimeFormatToMMSS(playerData.sp.max_recovery_time % playerData.sp.recovery_time);
					this.SetValue(playerData.sp.current, playerData.max_sp);
					break;
				// Disabling before throwing keeps Update from throwing again every frame.
				default: base.enabled = false; throw new System.NotSupportedException();

			}
		}

		// 目盛りをセットする.
		public void SetValue(int current_, int max_)
		{
			this.vlPoint.text = current_ + "/" + max_;

			for (int i = 0; i < this.sliders.Count; i++)
			{
				float v = 0.0f;
				// Each gauge covers one full max: with current 130 and max 100, tblIndex is 1, so
				// gauge 0 is full, gauge 1 is set to 0.3 and the rest to 0.
				int tblIndex = current_ / max_;
				if (tblIndex == i && ((current_ % max_) != max_))
				{
					v = (float)(current_ % max_) / max_;
				}
				if (tblIndex > i)
				{
					v = 1.0f;
				}
				this.sliders[i].SetValueImmediate(v);
			}
		}

		/// <summary>
		///表示モードを分かりやすいように押せるボタンしていました.
		/// </summary>
		public void OnButton()
		{
			var dialog = RALDATOR.UpperView.UpperViewManager.CreateAndShow<RecoveryItemDialog>(this.pfRecoveryItemDialog);
			dialog.Initialize(this.mode, ItemManager.UItemList, RecoveryItemDialog.Tab.Invalid, this.onRecover);
		}
	}
}
