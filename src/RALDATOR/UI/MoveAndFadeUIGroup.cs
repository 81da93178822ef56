/*
 * Animates a CanvasGroup UI element in and out by tweening its local position and its alpha
 * together with DOTween. ReadyShow and ReadyHide snap the element to the pose an animation starts
 * from. PlayShowAnimation and PlayHideAnimation then start a coroutine that fires the tweens after
 * an optional delay, and return the total time so a caller can wait on it. Showing moves back to
 * the position recorded in Init and fades to 1, while hiding moves to that position plus the
 * offset and fades to 0.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace RALDATOR.UI
{
    /// <summary>
    /// フェードと移動を同時にやるやつ
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class MoveAndFadeUIGroup : MonoBehaviourWithInit, ITransitionUIGroup
    {
        /// <summary>
        /// When true, hiding runs the appear settings in reverse, and _disappearAnimationInfo is
        /// ignored by both ReadyHide and PlayHideAnimation.
        /// </summary>
        [SerializeField]
        private bool _reverseOnDisappear = true;
        [SerializeField]
        private AnimationInfo _appearAnimationInfo = new AnimationInfo();
        [SerializeField]
        private AnimationInfo _disappearAnimationInfo = new AnimationInfo();
        [System.Serializable]
        private class AnimationInfo
        {
            /// <summary>アニメーションが始まるまでの時間</summary>
            [Range(0f, 5f)]
            public float delay = 0f;
            /// <summary>0で無効</summary>
            [Tooltip("0で無効")]
            [Range(0f, 5f)]
            public float moveDuration = 0.3f;
            /// <summary>初期座標から移動する距離（現在の位置から移動ではない点に注意）</summary>
            public Vector3 moveDistance = Vector3.zero;
            public Ease moveEase = Ease.OutCubic;

            /// <summary>0で無効</summary>
            [Tooltip("0で無効")]
            [Range(0f, 5f)]
            public float alphaDuration = 0.2f;
            public Ease alphaEase = Ease.Linear;

            /// <summary>移動時間とフェード時間からアニメーション終了にかかる時間を返す</summary>
            public float GetAnimationDuration()
            {
                // Both tracks start together on show, and on hide they are staggered to end
                // together, so the total is the delay plus the longer track. Example: delay 0.1,
                // move 0.3, alpha 0.2 gives 0.4.
                return delay + Mathf.Max(moveDuration, alphaDuration);
            }
        }

        private CanvasGroup _canvasGroup;
        /// <summary>初期状態の座標</summary>
        private Vector3 _defaultPosition;
        private bool _initialBlocksRaycasts;

        protected override void Init()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            // Every show and hide target is computed from this position, not from wherever a
            // previous tween left the element.
            _defaultPosition = transform.localPosition;
            // Kept so that showing can restore the original raycast setting after hiding has
            // turned it off.
            _initialBlocksRaycasts = _canvasGroup.blocksRaycasts;
        }

        public virtual bool IsShowAnimationEnabled()
        {
            return true;
        }

        public virtual bool IsHideAnimationEnabled()
        {
            return true;
        }

        public void ReadyShow()
        {
            InitIfNeeded();

            // 初期値
            if (_appearAnimationInfo.moveDuration > 0)
            {
                // Only tracks that will animate are put in their start pose; a track with duration
                // 0 leaves position or alpha untouched.
                transform.localPosition = _defaultPosition + _appearAnimationInfo.moveDistance;
            }
            if (_appearAnimationInfo.alphaDuration > 0)
            {
                _canvasGroup.alpha = 0;
            }
        }

        public void ReadyHide()
        {
            InitIfNeeded();

            // Must choose the same settings as PlayHideAnimation so the pose set here matches the
            // tween that follows.
            var info = _reverseOnDisappear ? _appearAnimationInfo : _disappearAnimationInfo;

            // 初期値
            if (info.moveDuration > 0)
            {
                transform.localPosition = _defaultPosition;
            }
            if (info.alphaDuration > 0)
            {
                _canvasGroup.alpha = 1;
            }
        }

        public float PlayShowAnimation()
        {
            InitIfNeeded();

            // Input is restored before the tweens begin, so the element responds while it is still
            // appearing.
            _canvasGroup.blocksRaycasts = _initialBlocksRaycasts;

            var info = _appearAnimationInfo;
            StartCoroutine(PlayAppearAnimation(info));

            return info.GetAnimationDuration();
        }

        public float PlayHideAnimation()
        {
            InitIfNeeded();

            // Input is blocked from the start of hiding, so a fading element can't be clicked.
            _canvasGroup.blocksRaycasts = false;

            var info = _reverseOnDisappear ? _appearAnimationInfo : _disappearAnimationInfo;
            StartCoroutine(PlayDisappearAnimation(info));

            return info.GetAnimationDuration();
        }

        private IEnumerator PlayAppearAnimation(AnimationInfo info)
        {
            if (info.delay > 0)
            {
                yield return new WaitForSeconds(info.delay);
            }

            if (info.moveDuration > 0)
            {
                // The tweens are fired and not awaited; the caller times the animation with the
                // returned duration.
                transform.DOLocalMove(_defaultPosition, info.moveDuration).SetEase(info.moveEase);
            }

            if (info.alphaDuration > 0)
            {
                _canvasGroup.DOFade(1f, info.alphaDuration).SetEase(info.alphaEase);
            }
        }

        private IEnumerator PlayDisappearAnimation(AnimationInfo info)
        {
            if (info.delay > 0)
            {
                yield return new WaitForSeconds(info.delay);
            }

            // The longer track starts first and the shorter one starts after the difference, so
            // both finish together. Example: move 0.3 and alpha 0.2 starts the fade 0.1 s after
            // the move, and both end at 0.3.
            if (info.moveDuration >= info.alphaDuration)
            {
                if (info.moveDuration > 0)
                {
                    transform.DOLocalMove(_defaultPosition + info.moveDistance, info.moveDuration).SetEase(info.moveEase);
                }

                if (info.moveDuration - info.alphaDuration > 0)
                {
                    yield return new WaitForSeconds(info.moveDuration - info.alphaDuration);
                }

                if (info.alphaDuration > 0)
                {
                    _canvasGroup.DOFade(0, info.alphaDuration).SetEase(info.alphaEase);
                }
            }
            else
            {
                if (info.alphaDuration > 0)
                {
                    _canvasGroup.DOFade(0f, info.alphaDuration).SetEase(info.alphaEase);
                }

                // No guard is needed here because alphaDuration exceeds moveDuration, which is at
                // least 0, so this wait is always positive.
                yield return new WaitForSeconds(info.alphaDuration - info.moveDuration);

                if (info.moveDuration > 0)
                {
                    transform.DOLocalMove(_defaultPosition + info.moveDistance, info.moveDuration).SetEase(info.moveEase);
                }
            }
        }
    }
}
