// Stand-in for UniRx.Triggers: trigger components that turn Unity messages and UI events into observables.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    // Instantiate copies every field of an engine-assembly component, so the triggers keep their subjects and
    // disposables outside their fields: a copy starts with none of the original's subscribers.
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        sealed class Stream
        {
            public object subject;
            public Action complete;
        }
        static readonly ConditionalWeakTable<ObservableTriggerBase, Dictionary<string, Stream>> _streams =
            new ConditionalWeakTable<ObservableTriggerBase, Dictionary<string, Stream>>();

        protected IObservable<T> AsObservable<T>(string name)
        {
            var streams = _streams.GetOrCreateValue(this);
            if (!streams.TryGetValue(name, out var stream))
            {
                var subject = new Subject<T>();
                streams[name] = stream = new Stream { subject = subject, complete = subject.OnCompleted };
            }
            return UniRxObservable<T>.From((Subject<T>)stream.subject);
        }

        protected void Raise<T>(string name, T value)
        {
            if (_streams.TryGetValue(this, out var streams) && streams.TryGetValue(name, out var stream)) ((Subject<T>)stream.subject).OnNext(value);
        }

        // Completes every stream of the trigger.
        void OnDestroy()
        {
            if (!_streams.TryGetValue(this, out var streams)) return;
            _streams.Remove(this);
            foreach (var stream in streams.Values) stream.complete();
        }
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        void Update() { Raise("Update", Unit.Default); }
        public IObservable<Unit> UpdateAsObservable() { return AsObservable<Unit>("Update"); }
    }

    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) { Raise("PointerClick", eventData); }
        public IObservable<PointerEventData> OnPointerClickAsObservable() { return AsObservable<PointerEventData>("PointerClick"); }
    }

    public class ObservableEventTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) { Raise("PointerClick", eventData); }
        public IObservable<PointerEventData> OnPointerClickAsObservable() { return AsObservable<PointerEventData>("PointerClick"); }
    }

    // Disposes what AddTo gave it when its GameObject is destroyed.
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        sealed class State
        {
            public readonly CompositeDisposable disposables = new CompositeDisposable();
            public bool watched;
        }
        static readonly ConditionalWeakTable<ObservableDestroyTrigger, State> _states = new ConditionalWeakTable<ObservableDestroyTrigger, State>();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            var state = _states.GetOrCreateValue(this);
            state.disposables.Add(disposable);
            // Unity sends OnDestroy only to a component that has woken; one on a GameObject that has never been
            // active is watched once a frame instead, as UniRx does.
            if (!_awoken && !state.watched)
            {
                state.watched = true;
                var go = gameObject;
                FrameLoop.Add(FrameCountType.EndOfFrame, _ =>
                {
                    if (_awoken) return false;
                    if (go != null) return true;
                    ForceRaiseOnDestroy();
                    return false;
                });
            }
        }

        public void ForceRaiseOnDestroy() { OnDestroy(); }

        void OnDestroy()
        {
            if (_states.TryGetValue(this, out var state)) state.disposables.Dispose();
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        // Emits on each Update of the component's GameObject (through a trigger component added to it).
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();
        }
    }
}
