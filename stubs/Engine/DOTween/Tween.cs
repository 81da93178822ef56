// Stand-in for DOTween's (DG.Tweening) Tween, Tweener and Sequence: tweens run over the engine stand-in's simulated time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // A tween's state is its elapsed time over all its loops (delay excluded); Goto moves it there,
    // applies the value (or the nested tweens and callbacks of a sequence) and fires the callbacks.
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay, elapsedDelay;
        internal bool delayComplete = true;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = DOTween.defaultEaseType;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal TweenCallback onStart, onComplete, onRewind;

        internal bool active = true, isPlaying = true, isBackwards, isComplete;
        internal bool startupDone, playedOnce;
        internal float elapsed;
        internal Sequence sequenceParent;

        internal Tween() { }

        internal float FullDuration
        {
            get
            {
                if (loops < 0) return duration > 0f ? float.PositiveInfinity : 0f;
                return duration * loops;
            }
        }

        internal bool TargetDestroyed { get { return target is UnityEngine.Object o && o == null; } }

        // Loop index and position inside that loop for an elapsed time.
        internal void Split(float at, out int loop, out float pos)
        {
            if (duration <= 0f) { loop = Math.Max(0, loops - 1); pos = 0f; return; }
            if (loops >= 0 && at >= duration * loops) { loop = loops - 1; pos = duration; return; }
            loop = (int)Math.Floor(at / duration);
            pos = Math.Min(duration, Math.Max(0f, at - loop * duration));
        }

        internal float EaseAt(float t) { return EaseManager.Evaluate(ease, easeCurve, t); }

        // Returns true when the tween failed (its target is gone or its setter threw) and must be dropped.
        internal bool Goto(float to, bool update)
        {
            if (!startupDone)
            {
                startupDone = true;
                if (!Startup()) return true;
            }
            if (update && !playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return false;
            }
            float full = FullDuration;
            if (to > full) to = full;
            if (to < 0f) to = 0f;
            float from = elapsed;
            bool wasComplete = isComplete;
            elapsed = to;
            isComplete = loops >= 0 && to >= full;
            if (isPlaying && (isBackwards ? to <= 0f : isComplete)) isPlaying = false;
            if (Apply(from, to, update)) return true;
            if (!active) return false;
            if (to <= 0f && from > 0f) Fire(onRewind);
            if (isComplete && !wasComplete) Fire(onComplete);
            return false;
        }

        internal virtual bool Startup() { return true; }
        internal abstract bool Apply(float from, float to, bool update);

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            // Like DOTween's safe mode: an error inside a callback is reported and the tween goes on.
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        // ---- control (used by TweenExtensions) ----
        internal void Play()
        {
            if (!active || sequenceParent != null || isPlaying) return;
            if (isBackwards ? elapsed > 0f : !isComplete) isPlaying = true;
        }
        internal void PlayForward() { if (!active || sequenceParent != null) return; isBackwards = false; Play(); }
        internal void PlayBackwards() { if (!active || sequenceParent != null) return; isBackwards = true; Play(); }

        internal void Rewind(bool includeDelay)
        {
            isPlaying = false;
            if (includeDelay) { elapsedDelay = 0f; delayComplete = delay <= 0f; }
            if ((elapsed > 0f || !startupDone) && Goto(0f, false)) Despawn();
        }

        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            if (!active || sequenceParent != null) return;
            isBackwards = false;
            if (changeDelayTo >= 0f && !(this is Sequence)) delay = changeDelayTo;
            Rewind(includeDelay);
            if (active) isPlaying = true;
        }

        internal void Complete()
        {
            if (!active || sequenceParent != null || loops < 0 || isComplete) return;
            if (Goto(FullDuration, false)) { Despawn(); return; }
            isPlaying = false;
            if (active && isComplete && autoKill) Despawn();
        }

        internal void Kill(bool complete)
        {
            if (!active || sequenceParent != null) return;
            if (complete) Complete();
            Despawn();
        }

        // Ends the tween without callbacks.
        internal virtual void Despawn()
        {
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    // A tweener over one value of type T, read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        T _start, _end;
        // Given the start and end values at startup, gives the end actually used (shortest-path rotation).
        internal Func<T, T, T> adjustEnd;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            this.duration = Math.Max(0f, duration);
        }

        internal override bool Startup()
        {
            if (TargetDestroyed) return false;
            try { _start = _getter(); }
            catch (Exception e) { Debug.LogWarning("DOTween: tween getter failed, tween killed: " + e.Message); return false; }
            if (adjustEnd != null) _end = adjustEnd(_start, _end);
            return true;
        }

        internal override bool Apply(float from, float to, bool update)
        {
            if (TargetDestroyed) return true;
            Split(to, out int loop, out float pos);
            float t = duration > 0f ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            float f = EaseAt(t);
            if (loopType == LoopType.Incremental) f += loop;
            try { _setter(_lerp(_start, _end, f)); }
            catch (Exception e) { Debug.LogWarning("DOTween: tween setter failed, tween killed: " + e.Message); return true; }
            return false;
        }
    }

    public sealed class Sequence : Tween
    {
        // A nested tween, or a callback (start == end).
        sealed class Entry
        {
            public Tween tween;
            public TweenCallback callback;
            public float start, end;
        }

        readonly List<Entry> _entries = new List<Entry>();
        float _lastInsert;

        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return;
            TweenManager.Remove(t);
            // Like DOTween: the nested tween's delay becomes part of its place, and infinite loops are not allowed inside.
            at += t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.delayComplete = true;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.isPlaying = false;
            t.sequenceParent = this;
            var e = new Entry { tween = t, start = at, end = at + t.FullDuration };
            _entries.Add(e);
            _lastInsert = at;
            if (e.end > duration) duration = e.end;
        }
        internal void Append(Tween t) { Insert(duration, t); }
        internal void Join(Tween t) { Insert(_lastInsert, t); }
        internal void InsertCallback(float at, TweenCallback callback)
        {
            _entries.Add(new Entry { callback = callback, start = at, end = at });
            _lastInsert = at;
            if (at > duration) duration = at;
        }
        internal void AppendInterval(float interval)
        {
            _lastInsert = duration;
            duration += Math.Max(0f, interval);
        }

        float Eased(float pos)
        {
            if (ease == Ease.Linear && easeCurve == null) return pos;
            return Mathf.Clamp(duration * EaseAt(pos / duration), 0f, duration);
        }
        float SequencePosition(float at)
        {
            Split(at, out int loop, out float pos);
            return Eased(loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - pos : pos);
        }

        internal override bool Apply(float from, float to, bool update)
        {
            float d = duration;
            if (d <= 0f) return Cycle(0f, 0f, update);
            // Jumps (rewind, complete) and backwards play move straight to the new position.
            if (!update || to < from) return Cycle(SequencePosition(from), SequencePosition(to), update);
            Split(from, out int loop, out float a);
            bool entering = a <= 0f && loop > 0;
            while (true)
            {
                // A new Restart/Incremental loop first rewinds the nested tweens, quietly, in reverse order.
                if (entering && loopType != LoopType.Yoyo && Cycle(d, 0f, false)) return true;
                float b = Math.Max(a, Math.Min(to - loop * d, d));
                bool inverse = loopType == LoopType.Yoyo && (loop & 1) == 1;
                if (Cycle(Eased(inverse ? d - a : a), Eased(inverse ? d - b : b), true)) return true;
                if (!active) return false;
                if (loops >= 0 && loop >= loops - 1 || loop * d + b >= to) break;
                loop++;
                a = 0f;
                entering = true;
            }
            return false;
        }

        // Moves the sequence's own timeline from one position to another: nested tweens that the span
        // touches go to their matching place, callbacks passed over fire (in update mode).
        bool Cycle(float fromPos, float toPos, bool update)
        {
            bool back = toPos < fromPos;
            var items = _entries.ToArray();
            for (int n = 0; n < items.Length; n++)
            {
                if (!active) return false;
                var e = items[back ? items.Length - 1 - n : n];
                if (e.callback != null)
                {
                    bool hit = back ? toPos <= e.start && e.start < fromPos
                                    : fromPos < e.start && e.start <= toPos || e.start <= 0f && fromPos <= 0f;
                    if (hit && update) Fire(e.callback);
                    continue;
                }
                if (back ? e.end < toPos || e.start > fromPos
                         : e.start > toPos || e.start > 0f && e.end <= fromPos || e.start <= 0f && e.end < fromPos) continue;
                var t = e.tween;
                if (back && !t.startupDone) continue;
                float pos = Math.Max(0f, toPos - e.start);
                if (!back && toPos >= e.end) pos = t.FullDuration;
                t.isBackwards = back;
                if (t.Goto(pos, update))
                {
                    // Like DOTween's default: a failed nested tween is dropped and the rest goes on,
                    // unless nothing is left.
                    _entries.Remove(e);
                    t.active = false;
                    if (_entries.Count == 0) return true;
                }
            }
            return false;
        }

        internal override void Despawn()
        {
            base.Despawn();
            foreach (var e in _entries)
                if (e.tween != null) { e.tween.active = false; e.tween.isPlaying = false; }
        }
    }

    // The list of running tweens, advanced once a frame from the engine loop.
    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        static TweenManager() { Runtime.onUpdate += Update; }

        internal static void Init() { }
        internal static void Add(Tween t) { _tweens.Add(t); }
        internal static void Remove(Tween t) { _tweens.Remove(t); }
        internal static Tween[] Active() { return _tweens.ToArray(); }

        static void Update()
        {
            if (_tweens.Count == 0) return;
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.sequenceParent != null) continue;
                if (t.TargetDestroyed) { t.Despawn(); continue; }
                float step = dt;
                if (!t.delayComplete)
                {
                    t.elapsedDelay += step;
                    if (t.elapsedDelay + 1e-4f < t.delay) continue;
                    step = Math.Max(0f, t.elapsedDelay - t.delay);
                    t.delayComplete = true;
                }
                float to;
                if (t.isBackwards) to = t.elapsed - step;
                else
                {
                    to = t.elapsed + step;
                    // Frames are 1/30 s in float: absorb the rounding so a 0.3 s tween takes 9 frames.
                    float full = t.FullDuration;
                    if (!float.IsInfinity(full) && to > full - 1e-4f) to = full;
                }
                if (t.Goto(to, true)) { t.Despawn(); continue; }
                if (t.active && t.isComplete && t.autoKill && !t.isPlaying) t.Despawn();
            }
        }
    }

    // What WaitForCompletion hands to a coroutine: waits while the tween is alive and not complete.
    internal sealed class WaitForTweenCompletion : CustomYieldInstruction
    {
        readonly Tween _tween;
        internal WaitForTweenCompletion(Tween tween) { _tween = tween; }
        public override bool keepWaiting { get { return _tween.active && !_tween.isComplete; } }
    }
}
