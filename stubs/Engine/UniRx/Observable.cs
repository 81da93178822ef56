// Stand-in for UniRx.Observable: factories and operators handed on to System.Reactive, with UniRx's Unity
// parts (frame timing, coroutines, yield instructions) on the engine stand-in's simulated frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        static IObservable<T> Wrap<T>(System.IObservable<T> source) { return UniRxObservable<T>.From(source); }

        // ---- time (UniRx's default time scheduler is the main thread's, on scaled time) ----
        public static IObservable<long> Timer(TimeSpan dueTime) { return Timer(dueTime, Scheduler.MainThread); }
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) { return Wrap(Rx.Timer(dueTime, scheduler)); }
        public static IObservable<long> Interval(TimeSpan period) { return Interval(period, Scheduler.MainThread); }
        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler) { return Wrap(Rx.Interval(period, scheduler)); }

        // ---- frames ----
        public static IObservable<long> EveryUpdate()
        {
            return Wrap(Rx.Create<long>(observer =>
            {
                long count = 0;
                return FrameLoop.Add(FrameCountType.Update, frames =>
                {
                    if (frames >= 1) observer.OnNext(count++);
                    return true;
                });
            }));
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return Wrap(Rx.Select(TimerFrame(1, frameCountType), _ => Unit.Default));
        }

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Wrap(Rx.Create<long>(observer => FrameLoop.Add(frameCountType, frames =>
            {
                if (frames < dueTimeFrameCount) return true;
                observer.OnNext(0L);
                observer.OnCompleted();
                return false;
            })));
        }

        public static IObservable<bool> EveryApplicationPause() { return MainThreadDispatcher.OnApplicationPauseAsObservable(); }

        // ---- coroutines ----
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine(_ => coroutine(), publishEveryYield);
        }

        // Emits Unit and completes when the coroutine ends; an exception thrown by it becomes OnError.
        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return FromCoroutineCore<Unit>((observer, cancel) => Steps(coroutine(cancel), cancel, observer.OnError,
                publishEveryYield ? () => observer.OnNext(Unit.Default) : (Action)null,
                () => { observer.OnNext(Unit.Default); observer.OnCompleted(); }));
        }

        // The coroutine reports to the observer itself; an exception thrown by it becomes OnError.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return FromCoroutineCore<T>((observer, cancel) => Steps(coroutine(observer, cancel), cancel, observer.OnError, null, null));
        }

        // Each subscription runs the coroutine on the dispatcher; disposing the subscription stops it at its next step.
        static IObservable<T> FromCoroutineCore<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Wrap(Rx.Create<T>(observer =>
            {
                var cancel = new CancellationTokenSource();
                MainThreadDispatcher.Run(coroutine(observer, cancel.Token));
                return Disposable.Create(cancel.Cancel);
            }));
        }

        // Steps routine, and every IEnumerator it yields, here (as the engine would step them), so that an exception
        // at any depth ends in onError; other yields (null, WaitForSeconds, AsyncOperation, ...) go on to the engine.
        static IEnumerator Steps(IEnumerator routine, CancellationToken cancel, Action<Exception> onError, Action onYield, Action onEnd)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                if (cancel.IsCancellationRequested)
                {
                    (routine as IDisposable)?.Dispose();
                    yield break;
                }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    (routine as IDisposable)?.Dispose();
                    onError(e);
                    yield break;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (stack.Count == 1) onYield?.Invoke();
                yield return current;
            }
            (routine as IDisposable)?.Dispose();
            if (!cancel.IsCancellationRequested) onEnd?.Invoke();
        }

        // A coroutine on the dispatcher that ends when source ends; an error is thrown from it.
        public static Coroutine StartAsCoroutine<T>(this System.IObservable<T> source, CancellationToken cancel = default(CancellationToken))
        {
            return MainThreadDispatcher.Run(AwaitCore(source, cancel));
        }
        static IEnumerator AwaitCore<T>(System.IObservable<T> source, CancellationToken cancel)
        {
            bool running = true;
            Exception error = null;
            var subscription = source.Subscribe(_ => { }, e => { error = e; running = false; }, () => running = false);
            while (running && !cancel.IsCancellationRequested) yield return null;
            subscription.Dispose();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this System.IObservable<T> source)
        {
            return new ObservableYieldInstruction<T>(source, true, CancellationToken.None);
        }
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this System.IObservable<T> source, bool throwOnError)
        {
            return new ObservableYieldInstruction<T>(source, throwOnError, CancellationToken.None);
        }
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this System.IObservable<T> source, CancellationToken cancel)
        {
            return new ObservableYieldInstruction<T>(source, true, cancel);
        }

        // ---- WhenAll: one array of each source's last value once all have completed ----
        public static IObservable<T[]> WhenAll<T>(params System.IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Wrap(Rx.Return(new T[0]));
            return Wrap(Rx.Select(Rx.Zip(sources.Select(s => Rx.LastOrDefaultAsync(s))), values => values.ToArray()));
        }
        public static IObservable<Unit> WhenAll(params System.IObservable<Unit>[] sources)
        {
            if (sources.Length == 0) return Wrap(Rx.Return(Unit.Default));
            return Wrap(Rx.Select(WhenAll<Unit>(sources), _ => Unit.Default));
        }
        public static IObservable<T[]> WhenAll<T>(this IEnumerable<System.IObservable<T>> sources) { return WhenAll<T>(sources.ToArray()); }
        public static IObservable<Unit> WhenAll(this IEnumerable<System.IObservable<Unit>> sources) { return WhenAll(sources.ToArray()); }

        // ---- operators ----
        public static IObservable<T> Where<T>(this System.IObservable<T> source, Func<T, bool> predicate) { return Wrap(Rx.Where(source, predicate)); }

        // UniRx's First is Rx.NET's FirstAsync (not Rx.NET's blocking First): the first value, or an error if none.
        public static IObservable<T> First<T>(this System.IObservable<T> source) { return Wrap(Rx.FirstAsync(source)); }
        public static IObservable<T> First<T>(this System.IObservable<T> source, Func<T, bool> predicate) { return Wrap(Rx.FirstAsync(source, predicate)); }

        public static IObservable<T> DoOnError<T>(this System.IObservable<T> source, Action<Exception> onError) { return Wrap(Rx.Do(source, _ => { }, onError)); }
        // An error ends the stream as a completion.
        public static IObservable<T> CatchIgnore<T>(this System.IObservable<T> source) { return Wrap(Rx.Catch(source, (Exception _) => Rx.Empty<T>())); }

        // Passes a value, then drops values until dueTime has passed on the scheduler.
        public static IObservable<T> ThrottleFirst<T>(this System.IObservable<T> source, TimeSpan dueTime) { return ThrottleFirst(source, dueTime, Scheduler.MainThread); }
        public static IObservable<T> ThrottleFirst<T>(this System.IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Wrap(Rx.Create<T>(observer =>
            {
                bool open = true;
                var timer = new SerialDisposable();
                var subscription = source.Subscribe(value =>
                {
                    if (!open) return;
                    open = false;
                    timer.Disposable = scheduler.Schedule(dueTime, () => open = true);
                    observer.OnNext(value);
                }, observer.OnError, observer.OnCompleted);
                return new CompositeDisposable(subscription, timer);
            }));
        }

        internal static IObservable<T> Empty<T>() { return Wrap(Rx.Empty<T>()); }
    }

    public static class ObserveExtensions
    {
        // Reads the property once a frame, from the next run of the frame loop on, and emits it first and then when
        // it differs from the last value; completes when a UnityEngine.Object source is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class
        {
            var comparer = EqualityComparer<TProperty>.Default;
            return UniRxObservable<TProperty>.From(Rx.Create<TProperty>(observer =>
            {
                bool first = true;
                TProperty last = default(TProperty);
                return FrameLoop.Add(frameCountType, _ =>
                {
                    if (source is UnityEngine.Object o ? o == null : source == null)
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    TProperty value;
                    try { value = propertySelector(source); }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return false;
                    }
                    if (first || !comparer.Equals(value, last))
                    {
                        first = false;
                        last = value;
                        observer.OnNext(value);
                    }
                    return true;
                });
            }));
        }
    }
}
