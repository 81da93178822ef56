// Stand-in for UniRx.ObservableYieldInstruction: a coroutine yield that waits until an observable ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UniRx
{
    // Subscribes when made; as an IEnumerator it keeps the coroutine waiting until the source completes or fails,
    // and then throws the error if reThrowOnError.
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly IDisposable _subscription;
        readonly bool _reThrowOnError;
        readonly CancellationToken _cancel;
        T _current;
        bool _moveNext = true;
        Exception _error;

        public ObservableYieldInstruction(System.IObservable<T> source, bool reThrowOnError, CancellationToken cancel)
        {
            _reThrowOnError = reThrowOnError;
            _cancel = cancel;
            try
            {
                _subscription = source.Subscribe(value => _current = value, e => { _error = e; _moveNext = false; }, () => _moveNext = false);
            }
            catch
            {
                _moveNext = false;
                throw;
            }
        }

        public T Current { get { return _current; } }
        // The engine waits one frame on null; the value itself is not a yield instruction.
        object IEnumerator.Current { get { return null; } }

        public bool MoveNext()
        {
            if (!_moveNext)
            {
                if (_reThrowOnError && _error != null) ExceptionDispatchInfo.Capture(_error).Throw();
                return false;
            }
            if (_cancel.IsCancellationRequested)
            {
                _moveNext = false;
                _subscription.Dispose();
                return false;
            }
            return true;
        }

        public void Reset() { throw new NotSupportedException(); }

        public void Dispose() { _subscription?.Dispose(); }
    }
}
