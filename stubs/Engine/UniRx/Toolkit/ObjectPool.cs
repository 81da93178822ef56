// Stand-in for UniRx.Toolkit.ObjectPool: a pool of components, made by CreateInstance and switched on when rented.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> : IDisposable where T : Component
    {
        Queue<T> _queue;
        bool _disposed;

        protected abstract T CreateInstance();
        protected virtual void OnBeforeRent(T instance) { instance.gameObject.SetActive(true); }
        protected virtual void OnBeforeReturn(T instance) { instance.gameObject.SetActive(false); }
        protected virtual void OnClear(T instance)
        {
            if (instance == null) return;
            var go = instance.gameObject;
            if (go == null) return;
            UnityEngine.Object.Destroy(go);
        }

        // A pooled instance, or a new one when the pool is empty.
        public T Rent()
        {
            if (_disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (_queue == null) _queue = new Queue<T>();
            var instance = _queue.Count > 0 ? _queue.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (_disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (instance == null) throw new ArgumentNullException("instance");
            if (_queue == null) _queue = new Queue<T>();
            // Unlike UniRx, which throws once the pool reaches MaxPoolCount, this stub enqueues
            // with no size limit.
            OnBeforeReturn(instance);
            _queue.Enqueue(instance);
        }

        // Destroys the pooled instances.
        public void Clear()
        {
            if (_queue == null) return;
            while (_queue.Count != 0) OnClear(_queue.Dequeue());
        }

        public void Dispose()
        {
            if (_disposed) return;
            Clear();
            _disposed = true;
        }
    }
}
