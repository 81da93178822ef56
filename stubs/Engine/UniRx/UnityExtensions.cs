// Stand-in for UniRx's UnityEventExtensions, AsyncOperationExtensions and UnityUIComponentExtensions.
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        // Emits on each Invoke while subscribed.
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return UniRxObservable<Unit>.From(Rx.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            }));
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return UniRxObservable<T>.From(Rx.Create<T>(observer =>
            {
                UnityAction<T> handler = observer.OnNext;
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            }));
        }
    }

    public static class AsyncOperationExtensions
    {
        // Emits the operation and completes, checked once a frame on the dispatcher, when it is done.
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
        {
            return Observable.FromCoroutine<AsyncOperation>((observer, cancel) => Wait(asyncOperation, observer, cancel));
        }

        static IEnumerator Wait(AsyncOperation asyncOperation, System.IObserver<AsyncOperation> observer, System.Threading.CancellationToken cancel)
        {
            while (!asyncOperation.isDone && !cancel.IsCancellationRequested) yield return null;
            if (cancel.IsCancellationRequested) yield break;
            observer.OnNext(asyncOperation);
            observer.OnCompleted();
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) { return button.onClick.AsObservable(); }
    }
}
