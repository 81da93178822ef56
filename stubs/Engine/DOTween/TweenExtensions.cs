// Stand-in for DOTween's (DG.Tweening) TweenSettingsExtensions and TweenExtensions: chained settings, sequence building and control.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// This stub has no overload taking overshoot, amplitude or period, which DOTween's SetEase
        /// offers.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) { t.ease = ease; t.easeCurve = null; }
            return t;
        }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.active) t.easeCurve = animCurve;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // DOTween turns any loop count below -1 into -1 (infinite), but this stub keeps the
            // count as given.
            if (t != null && t.active && !t.startupDone && t.sequenceParent == null) t.loops = loops == 0 ? 1 : loops;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.startupDone && t.sequenceParent == null)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.startupDone && t.sequenceParent == null)
            {
                t.delay = delay;
                t.delayComplete = delay <= 0f;
            }
            return t;
        }
        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.active) t.id = objectId;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.autoKill = autoKillOnCompletion;
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        // ---- building sequences ----
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Append(t);
            return s;
        }
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Join(t);
            return s;
        }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.Insert(atPosition, t);
            return s;
        }
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) s.AppendInterval(interval);
            return s;
        }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.InsertCallback(s.duration, callback);
            return s;
        }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.InsertCallback(atPosition, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.Play();
            return t;
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.isPlaying = false;
            return t;
        }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t != null) t.Restart(includeDelay, changeDelayTo);
        }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.Kill(complete);
        }
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }
        // Yielded from a coroutine: resumes once the tween completes or is killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }
    }
}
