// Stand-in for UniRx.ObservableExtensions (the Subscribe overloads), handed on to System.Reactive's.
using System;

// In the global namespace on purpose: System.Reactive already declares these overloads in namespace System
// (System.ObservableExtensions), so a copy in namespace UniRx would be ambiguous in files importing both System
// and UniRx. C# looks at the global namespace before any using directive, so this class answers in files that
// import both, in files that import only UniRx, and in files that import only System.
public static class UniRxSubscribeExtensions
{
    // Without onError, an error is thrown from where it is raised, as in UniRx.
    public static IDisposable Subscribe<T>(this IObservable<T> source)
    {
        return ObservableExtensions.Subscribe(source);
    }
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return ObservableExtensions.Subscribe(source, onNext);
    }
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
    {
        return ObservableExtensions.Subscribe(source, onNext, onError);
    }
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
    {
        return ObservableExtensions.Subscribe(source, onNext, onCompleted);
    }
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
    {
        return ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
