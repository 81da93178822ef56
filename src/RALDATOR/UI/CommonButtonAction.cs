/*
 * Adds press feedback to a UI element: on pointer down it shrinks or lowers the target with
 * DOTween, and on pointer up it restores it. It also plays a system sound effect at press, release
 * or long tap. Sound plays at most once per press, guarded by _soundPlayedFlag, which
 * OnPointerDown resets and CheckPlaySound sets. Inside a ScrollRect the sound is held back a frame
 * and dropped if the content moved since the press, so drags make no sound. After a click it also
 * locks the event system for _lockTapInterval seconds to block rapid repeat taps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using DG.Tweening;
using RALDATOR.Sound;

namespace RALDATOR.UI
{    
    public class CommonButtonAction : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        [Serializable]
        public enum AnimationType
        {
            None,
            Default,
            UpDown
        }

        [Serializable]
        public enum SoundTiming
        {
            None,
            Default,
            Released,
            Pressed
        }
        /// <summary>
        /// Value that SoundTiming.Default resolves to in GetSoundTiming.
        /// </summary>
        const SoundTiming DEFAULT_SOUND_TIMING = SoundTiming.Released;

        [Serializable]
        public enum SoundType
        {
            Default,
            Positive,
            Negative,
            Decide,
            Tab,
            Custom
        }

        [Header("アニメーション")]
        public AnimationType _animationType = AnimationType.Default;
        [SerializeField] float _duration = 0.1f;
        [SerializeField] float _moveY = -10f;
        /// <summary>
        /// Negative, so the Default animation shrinks the target, for example to 0.92 times its
        /// start scale.
        /// </summary>
        const float EXPAND_RATIO = -0.08f;
        const float MAX_EXPAND_SIZE = 20f;
        [SerializeField] RectTransform _animationTarget;

        [Header("サウンド")]
        public SoundTiming _soundTiming = DEFAULT_SOUND_TIMING;
        public SoundType _soundType = SoundType.Positive;
        [SerializeField] AudioClip _customAudioClip;

        [Header("連打防止")]
        [SerializeField] float _lockTapInterval = 0.2f;

        public SoundType soundType
        {
            set { _soundType = value; }
        }

        public SoundTiming soundTiming
        {
            set { _soundTiming = value; }
        }

        /// <summary>
        /// Resolves Default to DEFAULT_SOUND_TIMING (Released); other values are returned
        /// unchanged.
        /// </summary>
        SoundTiming GetSoundTiming()
        {
            if (_soundTiming == SoundTiming.Default)
                return DEFAULT_SOUND_TIMING;
            return _soundTiming;
        }

        private bool _animationEnabled = true;
        public bool animationEnabled {
            // Turning animation off resets the target to its start scale so it isn't left shrunk
            // mid-press.
            set {
                _animationEnabled = value;
                if (!value)
                {
                    ResetAnimation();
                }
            }
        }

        private bool _soundEnabled = true;
        public bool soundEnabled
        {
            set { _soundEnabled = value; }
        }

        /// <summary>
        /// Delay before the Pressed sound inside a ScrollRect, giving a drag time to move the
        /// content before the sound check.
        /// </summary>
        const float SOUND_ON_PRESS_INTERVAL = 0.1f;

        Vector3 _startScale;
        Vector3 _startPosition;
        ScrollRect _parentScrollRect;
        /// <summary>
        /// Content position captured on pointer down; CheckPlaySound compares against it to tell a
        /// tap from a scroll.
        /// </summary>
        Vector3 _pressedScrollPosition;
        /// <summary>
        /// True once a sound has played for the current press; reset in OnPointerDown.
        /// </summary>
        bool _soundPlayedFlag;
        Selectable[] _selectableComponents;

        /// <summary>
        /// Looked up only when the timing is Released at Awake; its long tap then plays the sound.
        /// </summary>
        LongTapButton _longTapButton;

        void Awake()
        {
            if (_animationTarget == null)
                _animationTarget = GetComponent<RectTransform>();

            // Start scale and position are captured once here, so later tweens return to the state
            // the target had at Awake.
            _startScale = _animationTarget != null ? _animationTarget.localScale : Vector3.one;
            _startPosition = _animationTarget != null ? _animationTarget.localPosition : Vector3.one;

            var button = GetComponent<Button>();
            if (button != null)
            {
                // Pressed and highlighted tints are set to the normal color so the Button's tint
                // does not change; the visible feedback comes from the tweens here.
                var colors = button.colors;
                colors.pressedColor = colors.normalColor;
                colors.highlightedColor = colors.normalColor;
                button.colors = colors;
                if (_lockTapInterval > 0)
                {
                    // Each click, and each long tap of a LongTapButton, starts the temporary lock.
                    button.onClick.AddListener(LockEventSystem);
                    if (button.GetType() == typeof(LongTapButton))
                        ((LongTapButton)button).onLongTap.AddListener(LockEventSystem);
                }
            }
            // All Selectables on this object; with none the array is empty, Array.Exists returns
            // false and CheckPlaySound never plays a sound.
            _selectableComponents = GetComponents<Selectable>();

            if (GetSoundTiming() == SoundTiming.Released)
            {
                _longTapButton = GetComponent<LongTapButton>();
            }
        }

        void OnEnable()
        {
            ResetAnimation();
            // Found again on each enable because the hierarchy may have changed while the object
            // was disabled.
            _parentScrollRect = transform.GetComponentInParent<ScrollRect>();
        }

        void OnTransformParentChanged()
        {
            _parentScrollRect = transform.GetComponentInParent<ScrollRect>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Reset first so every press can play its sound again, even when the press returns
            // early below.
            _soundPlayedFlag = false;

            // ボタンのInteractableを判定
            if (_selectableComponents != null && _selectableComponents.Length > 0)
            {
                // 1つでもInteractable = true なコンポーネントが存在するなら処理を続ける
                // DropdownのようにButton以外でボタンに相当するものはあるが、基本的にはButtonなどのInteractableが1つのみだと思う
                if (Array.Exists(_selectableComponents, (comp) => (comp.interactable)) == false)
                {
                    return;
                }
            }
                
            if (_parentScrollRect != null)
            {
                _pressedScrollPosition = _parentScrollRect.content.localPosition;
            }

            if (_animationEnabled)
            {
                PlayPointerDownAnimation(_animationType);
            }

            if (_soundEnabled && GetSoundTiming() == SoundTiming.Pressed)
            {
                if (_parentScrollRect != null)
                {
                    // Inside a ScrollRect the Pressed sound waits SOUND_ON_PRESS_INTERVAL; if
                    // pointer up has already played it, the flag filters this out.
                    Observable.Timer(TimeSpan.FromSeconds(SOUND_ON_PRESS_INTERVAL))
                        .Where(_ => !_soundPlayedFlag)
                        .Subscribe(_ => CheckPlaySound())
                        .AddTo(this);
                }
                else
                {
                    CheckPlaySound();
                }
            }
            else
            {
                // For other timings any earlier long-tap subscription is dropped and a one-shot
                // one (First) is made, so a long tap plays the sound once and the later pointer up
                // finds the flag already set.
                _prevOnLongTapReceiver?.Dispose();
                if (_longTapButton != null)
                {
                    _prevOnLongTapReceiver = _longTapButton.onLongTap.AsObservable().First()
                        .Subscribe(_ => CheckPlaySound())
                        .AddTo(this);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_animationEnabled)
            {
                PlayPointerUpAnimation(_animationType);
            }

            // Both Pressed and Released reach CheckPlaySound here; for Pressed the flag normally
            // blocks it, so release plays only if the press sound did not.
            if (_soundEnabled && GetSoundTiming() != SoundTiming.None)
            {
                CheckPlaySound();
            }
        }

        void LockEventSystem() {
            EventSystemUtil.LockEventSystem();
            // The unlock timer is not bound to this component with AddTo, so it fires even if the
            // button is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(_lockTapInterval))
            .Subscribe(x => {
                EventSystemUtil.UnlockEventSystem();
            });
        }
        
        IDisposable _prevOnLongTapReceiver;
        
        void CheckPlaySound()
        {
            if (_soundPlayedFlag)
                return;
            
            // ボタンのInteractableを判定 (Intractable == false なら以降の処理はスルー)
            if (Array.Exists(_selectableComponents, (comp) => (comp.interactable)) == false)
            {
                return;
            }
            
            // Set before the scroll check, so a press that turns into a scroll plays no sound
            // later either.
            _soundPlayedFlag = true;
            
            if (_parentScrollRect != null)
            {
                // Waits one frame so the ScrollRect has applied any drag, then plays only if the
                // content has not moved from the pressed position.
                Observable.NextFrame()
                .Subscribe(_ =>
                {
                    if (_pressedScrollPosition == _parentScrollRect.content.localPosition)
                    {
                        PlaySound(_soundType, _customAudioClip);
                    }
                })
                .AddTo(this);
            }
            else
            {
                PlaySound(_soundType, _customAudioClip);
            }
        }

        void ResetAnimation()
        {
            // Kills DOTween tweens tied to the gameObject, then restores only the scale.
            DOTween.Kill(gameObject, false);

            if (_animationTarget != null)
            {
                _animationTarget.localScale = _startScale;                
            }
        }

        void PlayPointerDownAnimation(AnimationType animationType)
        {
            if (_animationTarget == null)
                return;

            var width = _animationTarget.rect.width;
            var height = _animationTarget.rect.height;
            // Skips zero-sized targets, for example ones not yet laid out.
            if (Mathf.Approximately(width, 0f) || Mathf.Approximately(height, 0f))
                return;

            switch (animationType)
            {
                case AnimationType.Default:
                    // MAX_EXPAND_SIZEを超えない最大のEXPAND_RATIO
                    var ratio = EXPAND_RATIO;
                    if (width * ratio >= MAX_EXPAND_SIZE)
                    {
                        ratio = MAX_EXPAND_SIZE / width;
                    }
                    if (height * ratio > MAX_EXPAND_SIZE)
                    {
                        ratio = MAX_EXPAND_SIZE / height;
                    }

                    // With ratio -0.08 and a start scale of 1, the target tweens to 0.92 over
                    // _duration.
                    _animationTarget.DOScale(_startScale * (1f + ratio), _duration)
                        .SetEase(Ease.InOutQuad);

                    break;
                case AnimationType.UpDown:
                    var sequence = DOTween.Sequence();
                    // Moves to an absolute Y of start plus _moveY, for example 10 units below with
                    // the default -10, so repeated presses don't add up.
                    sequence.Append(_animationTarget.DOLocalMoveY(_startPosition.y + _moveY, _duration));
                    sequence.Play();
                    break;
            }
        }

        void PlayPointerUpAnimation(AnimationType animationType)
        {
            if (_animationTarget == null)
                return;

            switch (animationType)
            {
                case AnimationType.Default:
                    // Tweens back to the scale captured in Awake.
                    _animationTarget.DOScale(_startScale, _duration)
                        .SetEase(Ease.InOutQuad);
                    break;
                case AnimationType.UpDown:
                    var sequence = DOTween.Sequence();
                    // Returns to the Y captured in Awake.
                    sequence.Append(_animationTarget.DOLocalMoveY(_startPosition.y, _duration));
                    sequence.Play();
                    break;
            }
        }

        void PlaySound(SoundType soundType, AudioClip customAudioClip)
        {
            switch (soundType)
            {
                // Default plays the same sound as Positive.
                case SoundType.Default:
                    SoundManager.SystemSE.Play(SystemSEType.ButtonPositive);
                    break;
                case SoundType.Positive:
                    SoundManager.SystemSE.Play(SystemSEType.ButtonPositive);
                    break;
                case SoundType.Negative:
                    SoundManager.SystemSE.Play(SystemSEType.ButtonNegative);
                    break;
                case SoundType.Decide:
                    SoundManager.SystemSE.Play(SystemSEType.ButtonDecide);
                    break;
                case SoundType.Tab:
                    SoundManager.SystemSE.Play(SystemSEType.ButtonTab);
                    break;
                case SoundType.Custom:
                    // Custom plays _customAudioClip as set in the inspector.
                    SoundManager.SystemSE.Play(customAudioClip);
                    break;
            }
        }
    }
}
