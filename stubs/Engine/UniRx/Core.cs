// Stand-in for UniRx's core types (Unit, IObservable, FrameCountType) over the System.Reactive package.
using System;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default { get { return default(Unit); } }
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
        public static bool operator ==(Unit first, Unit second) { return true; }
        public static bool operator !=(Unit first, Unit second) { return false; }
    }

    // UniRx of the .NET 3.5 era declared its own IObservable in namespace UniRx, and game code that imports
    // UniRx but not System names it. Here it is System.IObservable under UniRx's name: every UniRx operator
    // returns it and accepts any System.IObservable.
    public interface IObservable<out T> : System.IObservable<T> { }

    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    // A System.IObservable seen as a UniRx one.
    internal sealed class UniRxObservable<T> : IObservable<T>
    {
        readonly System.IObservable<T> _source;
        UniRxObservable(System.IObservable<T> source) { _source = source; }
        public IDisposable Subscribe(IObserver<T> observer) { return _source.Subscribe(observer); }
        public static IObservable<T> From(System.IObservable<T> source) { return source as IObservable<T> ?? new UniRxObservable<T>(source); }
    }
}
