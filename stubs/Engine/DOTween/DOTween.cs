// Stand-in for DOTween's (DG.Tweening) DOTween entry point: creating sequences and value tweens, killing by target or id.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        internal const Ease defaultEaseType = Ease.OutQuad;

        public static void Init() { TweenManager.Init(); }

        public static Sequence Sequence() { return Register(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new ValueTweener<float>(getter, setter, endValue, duration, Lerp.Float));
        }

        // Kills the tweens (not nested in a sequence) whose target is targetOrId or whose id equals it.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (var t in TweenManager.Active())
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (!ReferenceEquals(t.target, targetOrId) && !(t.id != null && t.id.Equals(targetOrId))) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        // New tweens play at once (DOTween's default autoplay) and start on the next engine update.
        internal static T Register<T>(T tween) where T : Tween
        {
            TweenManager.Add(tween);
            return tween;
        }
    }

    // Unclamped interpolation: eases may overshoot and Incremental loops go past 1.
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector3 Vector(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        internal static Color Colour(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
