// Stand-in for UniRx.ReactiveProperty: a value that emits itself on subscribe and again whenever it changes.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
        // Not [Serializable]: Instantiate keeps a component's private ReactiveProperty out of the copy.
        readonly Subject<T> _changed = new Subject<T>();
        T _value;
        bool _disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { _value = initialValue; }

        // Setting an equal value notifies nobody.
        public T Value
        {
            get { return _value; }
            set
            {
                if (Comparer.Equals(_value, value)) return;
                _value = value;
                if (!_disposed) _changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            var subscription = _changed.Subscribe(observer);
            observer.OnNext(_value);
            return subscription;
        }

        // Completes the subscribers.
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _changed.OnCompleted();
        }

        public override string ToString() { return _value == null ? "(null)" : _value.ToString(); }
    }
}
