/*
 * Shows a tutorial overlay with a shaped hole that can be moved, sized and animated over a target,
 * plus four colliders that bound where taps are allowed. The hole is drawn by one RawImage whose
 * texture is picked by shape and whose uvRect is recomputed so one texture tile lands on the focus
 * position and size. Every focus change goes through UpdateFocus, and each new animation kills the
 * previous tween first so only one tween drives the uvRect. RemoveFocus and RemoveFocusAndOverlay
 * do nothing until the overlay is enabled, while SetFocus enables it itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UpperView
{
    public class TutorialFocusView : MonoBehaviour, IUpperView
    {
        [SerializeField]
        private CanvasGroup _rootGroup;

        [SerializeField]
        private RawImage _bgMask;
        
        [SerializeField]
        private Texture2D[] _focusTextures;

        [SerializeField]
        private Transform _leftCollider;
        [SerializeField]
        private Transform _rightCollider;
        [SerializeField]
        private Transform _topCollider;
        [SerializeField]
        private Transform _bottomCollider;

        /// <summary>
        /// uvRect used whenever the focus width or height is zero or less, which is how every
        /// unfocused state is drawn.
        /// </summary>
        private static readonly Rect UNFOCUSED_RECT = new Rect(new Vector2(1f, 1f), new Vector2(1f, 1f));

        /// <summary>
        /// Set by SetOverlay and cleared by RemoveOverlay and PlayHideAnimation; RemoveFocus and
        /// RemoveFocusAndOverlay return at once while it is false.
        /// </summary>
        private bool _overlayEnabled;
        /// <summary>
        /// Null until the first SetFocus, so the first shape always assigns a texture.
        /// </summary>
        private TutorialFocusShape? _currentShape;
        /// <summary>
        /// Start value read by each focus tween's getter; the tween setters call UpdateFocus and do
        /// not write it back.
        /// </summary>
        private float _currentFocusScale;
        private Vector2 _currentFocusPosition;
        /// <summary>
        /// Position and size from the last SetFocus, read by the removal tweens at each step.
        /// </summary>
        private Vector2 _currentFocusSize;
        private Tween _focusTween;

        private void Awake()
        {
            // Starts transparent and unfocused until SetOverlay or SetFocus is called.
            _overlayEnabled = false;
            _rootGroup.alpha = 0f;
            UpdateFocus(0f, 0f, 0f, 0f);
        }

        public void SetOverlay()
        {
            _overlayEnabled = true;
            // The hole is cleared before the fade-in, so the new overlay fades in without the
            // previous focus.
            UpdateFocus(0f, 0f, 0f, 0f);

            _rootGroup.alpha = 0f;
            // Alpha is reset to zero first so the 0.2 second fade starts from transparent.
            _rootGroup.DOFade(1f, 0.2f);
        }

        public void RemoveOverlay()
        {
            _overlayEnabled = false;
            // The focus hole is left as it is; RemoveFocusAndOverlay also clears it.
            _rootGroup.DOFade(0f, 0.2f);
        }

        public void SetFocus(Vector2 position, Vector2 size, TutorialFocusShape shape, bool immediate = false)
        {
            // Killing the running tween first keeps an old animation from overwriting the new
            // uvRect.
            _focusTween?.Kill();
            SetMaskImage(shape);

            _currentFocusPosition = position;
            _currentFocusSize = size;

            // A fresh overlay opens with a hole five times the target size that shrinks to it over
            // 0.3 seconds; with an overlay already up, the hole instead grows from 0.01 times with
            // OutBack's overshoot.
            if (!_overlayEnabled)
            {
                SetOverlay();
                if (immediate)
                {
                    UpdateFocus(position.x, position.y, size.x, size.y);
                }
                else
                {
                    _currentFocusScale = 5f;
                    // The setter scales the captured size: at s = 5 a 200 by 100 target draws a
                    // 1000 by 500 hole around the same position.
                    _focusTween = DOTween.To(() => _currentFocusScale,
                            s => UpdateFocus(position.x, position.y, size.x * s, size.y * s),
                            1f,
                            0.3f)
                        .SetEase(Ease.OutExpo);
                }
            }
            else if (immediate)
            {
                UpdateFocus(position.x, position.y, size.x, size.y);
            }
            else
            {
                // At a factor of 0 the size would be zero and UpdateFocus would draw the unfocused
                // rect; 0.01 gives a tiny hole instead.
                _currentFocusScale = 0.01f;
                _focusTween = DOTween.To(() => _currentFocusScale,
                        s => UpdateFocus(position.x, position.y, size.x * s, size.y * s),
                        1f,
                        0.3f)
                    .SetEase(Ease.OutBack);
            }
        }

        public void RemoveFocus(bool immediate = false)
        {
            if (!_overlayEnabled) return;
            _focusTween?.Kill();
            
            if (immediate)
            {
                UpdateFocus(0f, 0f, 0f, 0f);
            }
            else
            {
                // The hole shrinks to 0.01 of its size over 0.2 seconds and is then set to the
                // unfocused rect on completion, because the tween itself stops above zero.
                _currentFocusScale = 1f;
                // The tween reads the stored position and size; a later SetFocus call during
                // the tween stops it.
                _focusTween = DOTween.To(() => _currentFocusScale,
                        s => UpdateFocus(_currentFocusPosition.x, _currentFocusPosition.y, _currentFocusSize.x * s, _currentFocusSize.y * s),
                        0.01f,
                        0.2f)
                    .SetEase(Ease.OutQuad)
                    .OnComplete(() => UpdateFocus(0f, 0f, 0f, 0f));
            }
        }

        public void RemoveFocusAndOverlay(bool immediate = false)
        {
            if (!_overlayEnabled) return;
            _focusTween?.Kill();
            // The 0.2 second fade-out starts at once and runs alongside the hole growing to five
            // times its size over the same 0.2 seconds.
            RemoveOverlay();
            
            if (immediate)
            {
                UpdateFocus(0f, 0f, 0f, 0f);
            }
            else
            {
                _currentFocusScale = 1f;
                _focusTween = DOTween.To(() => _currentFocusScale,
                        s => UpdateFocus(_currentFocusPosition.x, _currentFocusPosition.y, _currentFocusSize.x * s, _currentFocusSize.y * s),
                        5f,
                        0.2f)
                    .SetEase(Ease.OutExpo)
                    .OnComplete(() => UpdateFocus(0f, 0f, 0f, 0f));
            }
        }
        
        /// <summary>
        /// Places the colliders in this transform's local space: left and right at xMin and xMax,
        /// top at yMin and bottom at yMin minus height, so yMin 100 with height 50 puts the bottom
        /// collider at 50.
        /// </summary>
        public void SetTapEnabledRect(Rect tapEnabledRect)
        {
            _leftCollider.localPosition = new Vector3(tapEnabledRect.xMin, 0f, 0f);
            _rightCollider.localPosition = new Vector3(tapEnabledRect.xMax, 0f, 0f);
            _topCollider.localPosition = new Vector3(0f, tapEnabledRect.yMin, 0f);
            _bottomCollider.localPosition = new Vector3(0f, tapEnabledRect.yMin - tapEnabledRect.height, 0f);
        }

        public void ClearTapEnabledRect()
        {
            _leftCollider.localPosition = Vector3.zero;
            _rightCollider.localPosition = Vector3.zero;
            _topCollider.localPosition = Vector3.zero;
            _bottomCollider.localPosition = Vector3.zero;
        }

        public IEnumerator PlayShowAnimation()
        {
            // Showing only resets alpha; the overlay becomes visible through SetOverlay, not
            // through this animation.
            _rootGroup.alpha = 0f;
            yield break;
        }

        public IEnumerator PlayHideAnimation()
        {
            // Waits the same 0.2 seconds as the fade so the caller resumes once it is transparent;
            // with no overlay it returns at once.
            if (_overlayEnabled)
            {
                _overlayEnabled = false;
                _rootGroup.DOFade(0f, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }
            yield break;
        }

        private void SetMaskImage(TutorialFocusShape shape)
        {
            // Skips reassigning the texture when the shape is unchanged.
            if (_currentShape.HasValue && _currentShape.Value == shape)
            {
                return;
            }

            _currentShape = shape;
            // The enum's integer value indexes _focusTextures, so the array needs one texture per
            // shape value in enum order.
            _bgMask.texture = _focusTextures[(int)shape];
        }
        
        private void UpdateFocus(float posX, float posY, float width, float height)
        {
            if (width <= 0f || height <= 0f)
            {
                _bgMask.uvRect = UNFOCUSED_RECT;
            }
            else
            {
                // A uv width of mask width over focus width makes one texture tile span exactly
                // the focus size; a 1000 wide mask with a 200 wide focus gives a uv width of 5.
                var textureWidth = _bgMask.rectTransform.rect.width / width;
                var textureHeight = _bgMask.rectTransform.rect.height / height;
                
                // Position is an offset from the mask centre in rect units: with posX 0 the uv x
                // origin is -2, so uv 0..1 covers pixels 400 to 600; with posX 100 it is -2.5,
                // moving the tile to pixels 500 to 700.
                var x = -posX / width + (1f - textureWidth) * 0.5f;
                var y = -posY / height + (1f - textureHeight) * 0.5f;
                _bgMask.uvRect = new Rect(new Vector2(x, y), new Vector2(textureWidth, textureHeight));
            }
        }
    }
}
