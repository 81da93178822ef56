/*
 * Sample level-up display built on a looping gauge whose value encodes level plus progress; for
 * example, level 5 at 40% is 5.4. SetData shows the before status and resets the effect,
 * StartAnimation drives the gauge to the after status and waits for it, and ShowResult snaps to
 * the after status. The gauge's change and loop events keep the texts and the level-up effect in
 * step. CustomGauge is a second gauge that tints its main fill by value.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;
using CyviRen;

namespace CyviRen.Sample13 {

	#region サンプル用クラス

	public class CharaData {
		public int max_level;
		public CharaStatusData before_status;
		public CharaStatusData after_status;
	}

	public class CharaStatusData {
		public int level;       // 0からは始まらないテスト用であることに注意
		public int exp_percent;
	}

	#endregion

	#region サンプル1：レベルアップ表示（カスタム処理なし）

	public class CharaLevelUpView: MonoBehaviourWithInit {

		#region Inspector Parameters

		[SerializeField]
		private Text _levelText;

		[SerializeField]
		private Text _expText;

		[SerializeField]
		private GaugeLoop _expGauge;

		[SerializeField]
		private CanvasGroup _levelUpEffect;

		#endregion

		[SerializeField]
		private CharaData _charaData;

		private DG.Tweening.Sequence _levelUpAnimationTween;

		protected override void Init() {

			_expGauge.onChangeValue.AddListener(value => {
				// Only the fractional part is the percent: 5.456 gives 0.456, shown as 46%.
				int percent = Mathf.RoundToInt(value.UnsignedMod(1.0f) * 100);
				_expText.text = string.Format("{0}%", percent);
			});

			_expGauge.onLoopGauge.AddListener(value => {
				// Each loop passes the new level, which updates the text and replays the effect
				// from zero scale and alpha.
				_levelText.text = string.Format("{0}/{1}", value, _charaData.max_level);

				_levelUpAnimationTween = DOTween.Sequence()
					.OnStart(() => {
						_levelUpEffect.transform.localScale = Vector3.zero;
						_levelUpEffect.alpha = 0f;
					})
					.Append(
						_levelUpEffect.transform.DOScale(1, 0.4f)
							.SetEase(Ease.OutBack)
					)
					.Join(_levelUpEffect.DOFade(1f, 0.2f))
					.Play();
			});
		}

		public void SetData(CharaData charaData) {
			InitIfNeeded();

			_charaData = charaData;

			_expGauge.Init(0f, 0, _charaData.max_level);

			if (_levelUpAnimationTween != null) {
				// Kill(true) jumps any running effect to its end, so the alpha reset on the next
				// line is not overwritten by it.
				_levelUpAnimationTween.Kill(true);
			}

			_levelUpEffect.alpha = 0;

			// Beforeデータを表示
			ShowStatus(_charaData.before_status);
		}

		public IEnumerator StartAnimation() {
			if (_charaData == null) {
				yield break;
			}

			// アニメーションをする（GaugeLoopの機能を使う）
			float gaugeValue = _charaData.after_status.level + _charaData.after_status.exp_percent * 0.01f;
			yield return _expGauge.SetValueAndWait(gaugeValue);
		}

		public void ShowResult() {
			if (_charaData == null) {
				return;
			}

			// 最終ステータスを表示
			ShowStatus(_charaData.after_status);
		}

		private void ShowStatus(CharaStatusData statusData) {
			_levelText.text = string.Format("{0}/{1}", statusData.level, _charaData.max_level);
			_expText.text = string.Format("{0}%", statusData.exp_percent);

			float gaugeValue = statusData.level + statusData.exp_percent * 0.01f;
			_expGauge.SetValueImmediate(gaugeValue);
		}
	}

	#endregion

	#region サンプル2：レベルアップ表示（独自Gauge）

	[ExecuteInEditMode]
	public class CustomGauge: GaugeBase<Image> {

		protected override void UpdateGauge(Image gaugeObj, float value) {

			gaugeObj.fillAmount = value;

			// 色はメインで使う方（_currentGauge）だけ
			if (gaugeObj == _currentGauge) {
				// Hue runs from 0.5 at value 0 down to 0 at value 1, at full saturation and
				// brightness.
				gaugeObj.color = Color.HSVToRGB((0.5f - value * 0.5f), 1, 1);
			}
		}
	}

	#endregion

}
