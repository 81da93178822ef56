// Stand-in for DOTween Pro's DOTweenAnimation component: a paused, reusable timeline that plays forward or backwards and raises its events.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    // What the animation changes (type, target, end value) was set in the scene and is not here: the
    // stand-in runs the timeline alone, with DOTween Pro's default duration and ease, so its events
    // come at the right time.
    public class DOTweenAnimation : MonoBehaviour
    {
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();
        [SerializeField] float _duration = 1f;
        Tweener _tween;
        float _progress;

        Tweener GetTween()
        {
            // Instantiate copies this field, so a tween made for the original is not reused by a copy.
            if (_tween != null && _tween.active && ReferenceEquals(_tween.target, this)) return _tween;
            _progress = 0f;
            var t = new ValueTweener<float>(() => _progress, v => _progress = v, 1f, _duration, Lerp.Float);
            t.target = this;
            t.autoKill = false;
            t.isPlaying = false;
            t.onComplete = () => onComplete.Invoke();
            t.onRewind = () => onRewind.Invoke();
            _tween = DOTween.Register(t);
            return _tween;
        }

        public void DORestart() { GetTween().Restart(true, -1f); }
        public void DOPlayForward() { GetTween().PlayForward(); }
        public void DOPlayBackwards() { GetTween().PlayBackwards(); }

        void OnDestroy()
        {
            if (_tween != null && ReferenceEquals(_tween.target, this)) _tween.Kill(false);
        }
    }
}
