/*
 * Drives the intimacy gain gauge shown on the home screen. Initialize copies the before, after and
 * gain values from an IntimacyHomeDto into the gauge. AnimationStart then fades the panel in,
 * plays the gauge and fades the panel out again, so Initialize must run first.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Home
{
    public class HomeIntimacyGaugeController : MonoBehaviour
    {
        [SerializeField] CanvasGroup _canvasGroup;
        [SerializeField] LevelUpGaugeView _intimacyGauge;

        /// <summary>
        /// Reports false while the gauge object is inactive, whatever the gauge's own state.
        /// </summary>
        public bool IsAnimating
        {
            get { return _intimacyGauge.isActiveAndEnabled && _intimacyGauge.IsAnimating; }
        }

        public void Initialize(IntimacyHomeDto dto)
        {
            var data = new LevelUpData
            {
                max_level = dto.chara_intimacy.intimacy.max,
                exp_add = dto.chara_intimacy.intimacy_exp.add,
                after_status = new LevelUpStatusData(dto.chara_intimacy.intimacy.after, dto.chara_intimacy.intimacy_exp.after, dto.chara_intimacy.intimacy_exp.after_progress),
                before_status = new LevelUpStatusData(dto.chara_intimacy.intimacy.before, dto.chara_intimacy.intimacy_exp.before, dto.chara_intimacy.intimacy_exp.before_progress),
            };
            _intimacyGauge.SetData(data);
        }

        /// <summary>
        /// Timing: a 0.1 s fade-in, then the gauge animation, then a 1.5 s hold and a 0.2 s
        /// fade-out. Each step waits for the one before it to finish.
        /// </summary>
        public IEnumerator AnimationStart()
        {
            yield return DOTween.Sequence()
                .Append(_canvasGroup.DOFade(1.0f, 0.1f).SetEase(Ease.InCubic))
                .OnComplete(() =>
                {
                })
                .Play()
                .WaitForCompletion();

            yield return StartCoroutine(_intimacyGauge.StartAnimation());

            yield return DOTween.Sequence()
                .AppendInterval(1.5f)
                .Append(_canvasGroup.DOFade(0.0f, 0.2f).SetEase(Ease.InCubic))
                .OnComplete(() =>
                {
                })
                .Play()
                .WaitForCompletion();
        }

        /// <summary>
        /// Only jumps the gauge to its final values. The canvas fade and this coroutine carry on
        /// unchanged.
        /// </summary>
        public void AnimationSkip()
        {
            _intimacyGauge.ShowResult();
        }
    }
}
