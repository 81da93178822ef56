// Stand-in for UniRx.MainThreadDispatcher: a hidden DontDestroyOnLoad object that runs UniRx's coroutines
// and reports application pause.
using System.Collections;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher _instance;
        // Kept outside the component so a recreated dispatcher keeps the subscribers.
        static readonly Subject<bool> _onApplicationPause = new Subject<bool>();

        static MainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MainThreadDispatcher>();
                }
                return _instance;
            }
        }

        // Starts routine on the dispatcher; its first step runs at once.
        internal static Coroutine Run(IEnumerator routine) { return ((MonoBehaviour)Instance).StartCoroutine(routine); }

        internal static IObservable<bool> OnApplicationPauseAsObservable()
        {
            var _ = Instance;
            return UniRxObservable<bool>.From(_onApplicationPause);
        }

        // Called by the host as Unity calls it on every MonoBehaviour.
        void OnApplicationPause(bool pauseStatus) { _onApplicationPause.OnNext(pauseStatus); }
    }
}
