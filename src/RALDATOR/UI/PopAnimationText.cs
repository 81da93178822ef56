/*
 * Shows an integer on a Text, either at once or with a short pop animation. The animation fades
 * the text in while it rises, then fades it out and returns it to its starting position. Both
 * paths format the value through Repaint using the optional format string.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI {
    [RequireComponent(typeof(Text))]
    public class PopAnimationText : MonoBehaviour {
        private enum AnimationType {
            Popup,
            Fade,
        }

        [SerializeField] [Range(0.01F, 10F)] private float _duraion = 0.5F;
        [SerializeField] private AnimationType _durationType;
        [SerializeField] private float _moveY = 10F;
        [SerializeField] private string _stringFormat;

        private float _currentValue;
        private Vector3 _tempPosition;
        private Text _text;

        /// <summary>
        /// Looked up lazily, so calls made before Awake still find the Text.
        /// </summary>
        private Text text {
            get {
                if (_text == null) {
                    _text = GetComponent<Text>();
                }
                return _text;
            }
        }

        public string stringFormat {
            get { return _stringFormat; }
            set {
                // A format without {0} is rejected and cleared to null, so Repaint falls back to
                // the plain number.
                if (!value.Contains("{0}")) {
                    Debug.LogError("stringFormat must contain \"{0}\".");
                    _stringFormat = null;
                } else {
                    _stringFormat = value;
                }
            }
        }

        private void Awake() {
            // Each animation returns the text to the position recorded here.
            _tempPosition = transform.localPosition;
        }

        public void SetValue(int value, bool isDestroy = false) {
            // Zero and negative values are ignored, with no text change and no animation.
            if (value <= 0)
                return;

            _currentValue = value;
            Repaint();
            // Timeline with default values: a 0.3s fade in runs alongside a 0.5s rise, a 0.1s
            // pause follows the rise, then a 0.2s fade out ends everything at 0.8s.
            DOTween.Sequence().Append(text.DOFade(1, 0.3F).SetEase(Ease.InCubic))
                  .Join(transform.DOLocalMoveY(transform.localPosition.y + _moveY, _duraion).SetEase(Ease.OutCubic))
                  .AppendInterval(0.1F)
                  .Append(text.DOFade(0, 0.2F).SetEase(Ease.InCubic))
                  .OnComplete(() => {
                      if (isDestroy) {
                          Destroy(gameObject);
                      }

                      // The position reset runs even after Destroy, because Unity defers
                      // destruction to the end of the frame.
                      transform.localPosition = _tempPosition;
                  }).Play();
        }

        /// <summary>
        /// No animation and no value check, so zero and negative values are shown as given.
        /// </summary>
        public void SetValueImmediate(int value) {
            _currentValue = value;
            Repaint();
        }

        private void Repaint() {
            if (!string.IsNullOrEmpty(_stringFormat)) {
                text.text = string.Format(_stringFormat, (int) _currentValue);
            } else {
                text.text = ((int) _currentValue).ToString();
            }
        }
    }
}
