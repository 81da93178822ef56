// Stand-in for UniRx's main-thread schedulers and frame loop: Rx.NET schedulers whose work runs from the
// engine stand-in's frame loop on simulated time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        // Time.time: stops with timeScale 0, as UniRx's MainThread does.
        public static IScheduler MainThread { get; } = new MainThreadScheduler(false);
        public static IScheduler MainThreadIgnoreTimeScale { get; } = new MainThreadScheduler(true);
    }

    internal sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IServiceProvider
    {
        static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        // Float simulated time rounds a little; work due within this is run.
        const double Epsilon = 1e-4;

        sealed class Item : IDisposable
        {
            public double due;
            public long order;
            public double period = -1;
            public Action run;
            public IDisposable result;
            public bool disposed;
            public void Dispose()
            {
                disposed = true;
                result?.Dispose();
            }
        }

        readonly bool _ignoreTimeScale;
        readonly List<Item> _items = new List<Item>();
        long _order;

        internal MainThreadScheduler(bool ignoreTimeScale)
        {
            _ignoreTimeScale = ignoreTimeScale;
            Runtime.onUpdate += Tick;
        }

        double Seconds { get { return _ignoreTimeScale ? Time.unscaledTime : Time.time; } }
        public DateTimeOffset Now { get { return Origin + TimeSpan.FromSeconds(Seconds); } }

        Item Add(double due, Item item)
        {
            item.due = due;
            item.order = ++_order;
            _items.Add(item);
            return item;
        }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var item = new Item();
            item.run = () => item.result = action(this, state);
            return Add(Seconds + Math.Max(0, dueTime.TotalSeconds), item);
        }
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var item = new Item();
            item.run = () => item.result = action(this, state);
            return Add((dueTime - Origin).TotalSeconds, item);
        }
        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var item = new Item { period = Math.Max(0, period.TotalSeconds) };
            item.run = () => state = action(state);
            return Add(Seconds + item.period, item);
        }
        // Rx.NET finds the periodic form through this.
        public object GetService(Type serviceType) { return serviceType == typeof(ISchedulerPeriodic) ? this : null; }

        // Runs the work due by now, earliest first; work scheduled meanwhile waits for the next frame.
        void Tick()
        {
            _items.RemoveAll(i => i.disposed);
            var now = Seconds + Epsilon;
            var ready = _items.Where(i => i.due <= now).OrderBy(i => i.due).ThenBy(i => i.order).ToList();
            foreach (var item in ready)
            {
                _items.Remove(item);
                if (item.disposed) continue;
                try { item.run(); }
                catch (Exception e) { Debug.LogException(e); continue; }
                if (item.period >= 0 && !item.disposed)
                {
                    // At most one run a frame: a period shorter than a frame runs every frame.
                    item.order = ++_order;
                    item.due += item.period;
                    _items.Add(item);
                }
            }
        }
    }

    // Per-frame steps (UniRx's micro coroutines): each step gets the frames passed since it was added and
    // returns false when done. Update and FixedUpdate steps run after Update, EndOfFrame steps after LateUpdate.
    internal static class FrameLoop
    {
        sealed class Entry
        {
            public int startFrame;
            public Func<int, bool> step;
            public bool removed;
        }

        static readonly List<Entry> _update = new List<Entry>();
        static readonly List<Entry> _endOfFrame = new List<Entry>();

        static FrameLoop()
        {
            Runtime.onUpdate += () => Run(_update);
            Runtime.onLateUpdate += () => Run(_endOfFrame);
        }

        public static IDisposable Add(FrameCountType type, Func<int, bool> step)
        {
            var entry = new Entry { startFrame = Time.frameCount, step = step };
            (type == FrameCountType.EndOfFrame ? _endOfFrame : _update).Add(entry);
            return Disposable.Create(() => entry.removed = true);
        }

        static void Run(List<Entry> list)
        {
            foreach (var e in list.ToArray())
            {
                if (e.removed) continue;
                bool keep;
                try { keep = e.step(Time.frameCount - e.startFrame); }
                catch (Exception ex) { Debug.LogException(ex); keep = false; }
                if (!keep) e.removed = true;
            }
            list.RemoveAll(e => e.removed);
        }
    }
}
