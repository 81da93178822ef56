/*
 * Drives a level and experience gauge: SetData resets the view to the before-status, the
 * StartAnimation coroutine moves the gauge to the after-status, and ShowResult jumps straight
 * there. Gauge positions encode level plus experience fraction, so level 5 at 40 percent is 5.4.
 * The gauge's loop event, wired in Init, passes a level value that becomes the level text and
 * triggers a level-up effect. ShowResult reads the stored data without a null check, so SetData
 * must come first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RALDATOR.Sound;
using RALDATOR.UI;
using DG.Tweening;

namespace Quaritro
{
	public class LevelUpGaugeView : RALDATOR.MonoBehaviourWithInit
	{
		[SerializeField]
		private Text _levelText;
		[SerializeField]
		private CountAnimationText _expText;
		[SerializeField]
		private GameObject _maxLabel;
		[SerializeField]
		private GaugeLoop _expGauge;
		[SerializeField]
		private CanvasGroup _levelUpEffect;
		[SerializeField]
		private bool _isPlaySE = true;

		private LevelUpData _levelUpData;
		private Sequence _levelUpAnimationTween;
		private bool _isLevelMax = false;

		public bool isPlaySE { set { _isPlaySE = value; } }

		public bool IsAnimating { get; private set; }


		/// <summary>
		/// ここではエラーが出るので、Start()でする
		/// </summary>
		protected override void Init()
		{
			IsAnimating = true;
			_expGauge.onLoopGauge.AddListener(value =>
			{
				_levelText.text = string.Format("{0}", value);

				var _tmpPos = _levelUpEffect.transform.localPosition;
				_levelUpAnimationTween = DOTween.Sequence();
				_levelUpAnimationTween.Append(_levelUpEffect.transform.DOScale(1.2f, 0.4f).SetEase(Ease.OutBack)).
				Join(_levelUpEffect.DOFade(1, 0.3f)).
				Join(_levelUpEffect.transform.DOLocalMoveY(_levelUpEffect.transform.localPosition.y + 5f, 0.3f));
				// value is the level the gauge just reached. For intermediate levels the effect
				// fades out and is reset to zero scale and its saved position. On the final level
				// it stays visible and settles back to scale 1 at the starting height.
				if (value != _levelUpData.after_status.level)
				{
					_levelUpAnimationTween.Insert(0.4f, _levelUpEffect.DOFade(0, 0.2f)).OnComplete(() =>
					{
						_levelUpEffect.transform.localScale = Vector3.zero;
						_levelUpEffect.transform.localPosition = _tmpPos;
					});
				}
				else
				{
					_levelUpAnimationTween.Append(_levelUpEffect.transform.DOScale(1f, 0.4f)).
					Join(_levelUpEffect.transform.DOLocalMoveY(_tmpPos.y, 0.3f));
				}
				_levelUpAnimationTween.InsertCallback(0.3f, () => { SoundManager.SE.Play("se_806", 0.2f, false, 1f); }).Play();
			});
		}

		/// <summary>
		/// いろいろなシーンで使われるので最初の初期化を使わなくても表示できる様に対応
		/// </summary>
		public void SetData(LevelUpData levelUpData)
		{
			InitIfNeeded();
			_levelUpData = levelUpData;
			_expGauge.Init(0, 0, _levelUpData.max_level);

			if (_levelUpAnimationTween != null)
			{
				// Completing the old tween before killing it lets an intermediate-level tween run
				// its OnComplete, restoring the effect's scale and position before a new run.
				_levelUpAnimationTween.Kill(true);
			}
			_levelUpEffect.alpha = 0;
			if (_expText != null)
			{
				// Max level is judged from the before-status and only when an experience text
				// exists; ShowStatus then leaves that text untouched.
				_isLevelMax = (_levelUpData.before_status.level == _levelUpData.max_level);
				if (_isLevelMax)
				{
					if (_maxLabel != null)
					{
						_maxLabel.SetActive(true);
						_expText.gameObject.SetActive(false);
					}
				}
				else
				{
					_expText.SetValueImmediate(0);
				}
			}
			ShowStatus(_levelUpData.before_status);
		}

		public IEnumerator StartAnimation()
		{
			if (_levelUpData == null) yield break;

			// Same level and exp percent is treated as no change, so the animation is skipped.
			if (isEqualExpPercent(_levelUpData))
			{
				IsAnimating = false;
				yield break;
			}
			// Target gauge value, for example level 6 at 25 percent gives 6.25.
			var gaugeValue = (float)_levelUpData.after_status.level + (float)_levelUpData.after_status.exp_percent * 0.01f;

			//経験値増加音
			if (_isPlaySE)
			{
				SoundManager.SE.Play("se_807", 0f, false, 1f);
			}

			yield return _expGauge.SetValueAndWait(gaugeValue);

			//経験値増加音停止
			if (_isPlaySE)
			{
				SoundManager.SE.Stop("se_807", 0.3f);
			}
			IsAnimating = false;
		}

		private bool isEqualExpPercent(LevelUpData data)
		{
			return data.before_status.exp_percent == data.after_status.exp_percent && data.before_status.level == data.after_status.level ? true : false;
		}

		public void ShowResult()
		{
			ShowStatus(_levelUpData.after_status);
			if (_levelUpData.IsLevelUp)
			{
				DOTween.Sequence().Append(_levelUpEffect.DOFade(1, 0)).Play();
			}
		}

		private void ShowStatus(LevelUpStatusData statusData)
		{
			_levelText.text = string.Format("{0}", statusData.level);
			if (_expText != null && !_isLevelMax)
			{
					_expText.SetValueImmediate(_levelUpData.exp_add);
			}

			var gaugeValue = (float)statusData.level + (float)statusData.exp_percent * 0.01f;
			_expGauge.SetValueImmediate(gaugeValue);
		}
	}
}
