/*
 * Plays show and hide animations on a set of ITransitionUIGroup components through the
 * scene-transition coroutine hooks, but only for transition types listed in
 * _targetTransitionTypes. Awake collects the groups, checks the current transition type, and if it
 * matches puts each enabled group in its start pose with ReadyShow. OnAppearScene and
 * OnDisappearScene start all the groups at once and wait for the longest returned duration. The
 * animating flag stays true during that wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UpperView;

namespace RALDATOR.UI
{
    /// <summary>
    /// 指定したゲームオブジェクトの遷移エフェクトをシーン遷移に合わせて再生する
    /// </summary>
    public class TransitionUIController : MonoBehaviour, ITransitionHandler
    {
        [SerializeField]
        [Range(0f, 5f)]
        private float _appearTimeDelta = 0f;
        /// <summary>
        /// Added to the hide wait; a negative value lets the coroutine end before the slowest hide
        /// has finished.
        /// </summary>
        [SerializeField]
        [Range(-5f, 5f)]
        private float _disappearTimeDelta = 0f;
        [SerializeField]
        private TransitionType[] _targetTransitionTypes = new TransitionType[1];
        [SerializeField]
        private GameObject[] _transitionUIGroupObjects;

        private bool _animationFlag;
        private List<ITransitionUIGroup> _targetGroupInterfaces;

        private bool _animating;
        public bool animating
        {
            get
            {
                return _animating;
            }
        }

        public virtual bool IsShowAnimationEnabled()
        {
            return true;
        }

        public virtual bool IsHideAnimationEnabled()
        {
            return true;
        }

        protected virtual void Awake()
        {
            _targetGroupInterfaces = new List<ITransitionUIGroup>();

            foreach (var obj in _transitionUIGroupObjects)
            {
                // Every component on each object is checked, so one object can contribute several
                // groups.
                var components = obj.GetComponents<Component>();
                foreach (var c in components)
                {
                    if (c is ITransitionUIGroup)
                    {
                        _targetGroupInterfaces.Add(c as ITransitionUIGroup);
                    }
                }
            }

            // Showing requires both the virtual switch and a match on the current transition type.
            // ReadyShow runs here, before OnAppearScene plays the animations.
            _animationFlag = IsShowAnimationEnabled();
            if (_animationFlag)
            {
                var transitionType = SceneTransitionManager.currentTransitionType;
                _animationFlag = System.Array.IndexOf(_targetTransitionTypes, transitionType) != -1;
            }

            if (_animationFlag)
            {
                foreach (var i in _targetGroupInterfaces)
                {
                    if (i.IsShowAnimationEnabled())
                    {
                        i.ReadyShow();
                    }
                }
            }
        }

        public IEnumerator OnEnterScene()
        {
            _animating = false;
            yield break;
        }

        public IEnumerator OnAppearScene()
        {
            _animating = false;

            if (!_animationFlag)
            {
                yield break;
            }

            _animating = true;

            if (_appearTimeDelta > 0)
            {
                yield return new WaitForSeconds(_appearTimeDelta);
            }

            // The groups run in parallel, so the wait is the longest duration rather than the sum.
            // Example: durations 0.3 and 0.5 give a 0.5 s wait.
            float maxDuration = 0;
            foreach (var i in _targetGroupInterfaces)
            {
                if (i.IsShowAnimationEnabled())
                {
                    var duration = i.PlayShowAnimation();
                    if (maxDuration < duration)
                    {
                        maxDuration = duration;
                    }
                }
            }

            if (maxDuration > 0)
            {
                yield return new WaitForSeconds(maxDuration);
            }

            yield return null;

            _animating = false;
        }

        public IEnumerator OnDisappearScene()
        {
            _animating = false;

            // Recomputed here instead of reusing the value from Awake, so the transition type
            // current when leaving is the one checked.
            _animationFlag = IsHideAnimationEnabled();
            if (_animationFlag)
            {
                var transitionType = SceneTransitionManager.currentTransitionType;
                _animationFlag = System.Array.IndexOf(_targetTransitionTypes, transitionType) != -1;
            }

            if (!_animationFlag)
            {
                yield break;
            }

            _animating = true;

            float maxDuration = 0;
            foreach (var i in _targetGroupInterfaces)
            {
                if (i.IsHideAnimationEnabled())
                {
                    var duration = i.PlayHideAnimation();
                    if (maxDuration < duration)
                    {
                        maxDuration = duration;
                    }
                }
            }

            // Example: a longest hide of 0.5 with a delta of -0.2 waits 0.3 s. If the sum is 0 or
            // less, only the single frame below is waited.
            if ((maxDuration + _disappearTimeDelta) > 0)
            {
                yield return new WaitForSeconds(maxDuration + _disappearTimeDelta);
            }

            yield return null;

            _animating = false;
        }

        public IEnumerator OnExitScene()
        {
            _animating = false;
            yield break;
        }
    }
}
