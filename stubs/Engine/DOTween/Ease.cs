// Stand-in for DOTween's (DG.Tweening) Ease, LoopType and RotateMode enums and its easing curves.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This enum lacks DOTween's Unset, Flash, InFlash, OutFlash, InOutFlash and internal members.
    /// Because DOTween starts with Unset, its Linear is not 0, so the numbers here differ from
    /// DOTween's.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// This stub has only Fast and FastBeyond360; DOTween also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    // The standard (Penner) curves with DOTween's defaults: overshoot 1.70158, elastic period 0.3 of the duration.
    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;
        const float TwoPi = (float)(Math.PI * 2);
        const float HalfPi = (float)(Math.PI / 2);

        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
                return curve.length == 0 ? t : curve.Evaluate(curve[curve.length - 1].time * t);
            return Evaluate(ease, t);
        }

        /// <summary>
        /// Overshoot and elastic period are fixed in this stub, while DOTween's SetEase can pass
        /// them for each tween.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            float s = Overshoot;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: t *= 2f; if (t < 1f) return 0.5f * t * t; t -= 1f; return -0.5f * (t * (t - 2f) - 1f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic: t *= 2f; if (t < 1f) return 0.5f * t * t * t; t -= 2f; return 0.5f * (t * t * t + 2f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1f; return -(t * t * t * t - 1f);
                case Ease.InOutQuart: t *= 2f; if (t < 1f) return 0.5f * t * t * t * t; t -= 2f; return -0.5f * (t * t * t * t - 2f);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
                case Ease.InOutQuint: t *= 2f; if (t < 1f) return 0.5f * t * t * t * t * t; t -= 2f; return 0.5f * (t * t * t * t * t + 2f);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (float)Math.Pow(2, 10 * (t - 1f));
                    return 0.5f * (2f - (float)Math.Pow(2, -10 * (t - 1f)));
                case Ease.InCirc: return -((float)Math.Sqrt(Math.Max(0f, 1f - t * t)) - 1f);
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.InOutCirc:
                    t *= 2f;
                    if (t < 1f) return -0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - t * t)) - 1f);
                    t -= 2f;
                    return 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - t * t)) + 1f);
                case Ease.InElastic: return InElastic(t, 0.3f);
                case Ease.OutElastic:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - 0.3f / 4f) * TwoPi / 0.3f) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    {
                        const float p = 0.3f * 1.5f;
                        t = t * 2f - 1f;
                        float w = (float)Math.Sin((t - p / 4f) * TwoPi / p);
                        if (t < 0f) return -0.5f * (float)Math.Pow(2, 10 * t) * w;
                        return 0.5f * (float)Math.Pow(2, -10 * t) * w + 1f;
                    }
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - t * 2f)) * 0.5f : OutBounce(t * 2f - 1f) * 0.5f + 0.5f;
                default: return t;
            }
        }

        static float InElastic(float t, float p)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            t -= 1f;
            return -((float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - p / 4f) * TwoPi / p));
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
