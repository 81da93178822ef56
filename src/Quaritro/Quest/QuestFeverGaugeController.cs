/*
 * Drives the fever gauge display. The sliced gauge and count text take integer percentages, the
 * filled gauge takes a raw float, and a pop text shows added amounts. PlayGaugeEffect switches to
 * the active root, fades the canvas group in, scrolls the gauge pattern and pulses the optional
 * back frame. FinishGaugeEffect fades out and swaps back to the inactive root. Awake gives the
 * fever image its own material copy, so pattern changes stay off the shared asset.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;

namespace Quaritro.Quest
{
    public class QuestFeverGaugeController : MonoBehaviour
    {
        [SerializeField] private SlicedGauge _gauge;
        [SerializeField] private FilledGauge _activeGauge;
        [SerializeField] private CountAnimationText _rateTextAnimation;
        [SerializeField] private PopAnimationText _addText;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private UberUnlitUIPattern _feverGaugePattern;
        [SerializeField] private Image _feverGaugeImage;
        [SerializeField] private Image _frameBack;
        [SerializeField] private GameObject _gaugeActiveRoot;
        [SerializeField] private GameObject _gaugeInActiveRoot;
        [SerializeField] private GameObject _particleRoot;
        [SerializeField] private Material _feverGaugeMaterial;

        private Action _onComplete;

        private void Awake()
        {
            _feverGaugeImage.material = Instantiate(_feverGaugeMaterial);
        }

        public void SetValueGauge(int value)
        {
            // The value is a percentage: 75 becomes 0.75 on the gauge, while the text gets 75. The
            // float cast avoids integer division, which would give 0.
            _gauge.SetValue((float)value / 100);
            _rateTextAnimation.SetValue(value);
        }

        public void SetValueGaugeImmediate(int value)
        {
            _gauge.SetValueImmediate((float)value / 100);
            _rateTextAnimation.SetValueImmediate(value);
        }

        /// <summary>
        /// Unlike SetValueGauge, the value goes to the filled gauge without any scaling.
        /// </summary>
        public void SetValueActiveGauge(float value)
        {
            _activeGauge.SetValue(value);
        }

        public void SetValueText(int value)
        {
            _rateTextAnimation.SetValue(value);
        }

        public void SetValueAddText(int value)
        {
            _addText.SetValue(value, false);
        }

        public void SetValueTextImmediate(int value)
        {
            _rateTextAnimation.SetValueImmediate(value);
        }

        public void ParticleOff()
        {
            _particleRoot.SetActive(false);
        }

        public void PlayGaugeEffect()
        {
            // Despite its name, this is the end value. The pattern's x offset tweens from its
            // current value to -1 over 2 seconds, and the sequence loops endlessly.
            var xFrom = -1f;

            _gaugeActiveRoot.SetActive(true);
            _gaugeInActiveRoot.SetActive(false);

            DOTween.Sequence()
                .Append(_canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.OutCubic))
                .Play();

            DOTween.Sequence()
                .Append(DOTween.To(
                            () => _feverGaugePattern.patternOffset.x,
                            (float value) => _feverGaugePattern.patternOffset.x = value,
                            xFrom,
                            2f
                        ).SetEase(Ease.Linear)
                )
                .SetLoops(-1)
                .Play();

            // The back frame is optional. When it is set, it fades in over 0.5s, holds for 0.2s,
            // then plays forward and back in a yoyo loop.
            if (_frameBack != null)
            {
                _frameBack.gameObject.SetActive(true);
                DOTween.Sequence()
                    .Append(_frameBack.DOFade(1, 0.5f).SetEase(Ease.OutQuad))
                    .AppendInterval(0.2f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .Play();
            }
        }

        public void FinishGaugeEffect()
        {
            var sequence = DOTween.Sequence()
                .Append(_canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.OutCubic))
                .OnComplete(() =>
                {
                    if (_frameBack != null)
                    {
                        _frameBack.gameObject.SetActive(false);
                    }
                    _gaugeInActiveRoot.SetActive(true);
                    _gaugeActiveRoot.SetActive(false);
                });
            // The frame fade is joined to the canvas fade, so both run over the same 0.3s. The
            // roots swap only in OnComplete, so the active visuals stay shown while fading.
            if (_frameBack != null)
            {
                sequence.Join(_frameBack.DOFade(0f, 0.3f).SetEase(Ease.OutCubic));
            }
            sequence.Play();
        }
    }
}
