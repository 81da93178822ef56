/*
 * Reveals the Text component's authored content one character at a time. Awake stores that text
 * and blanks the label. Play restarts the reveal from empty, Pause and Resume hold it between
 * characters, and Finish jumps straight to the full text. onFinished fires both when the reveal
 * completes and when Finish is called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    /// <summary>
    /// タイプライター風のテキスト
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TypewriterText : MonoBehaviour
    {
        public int charsPerSecond
        {
            get { return _charsPerSecond; }
            set { _charsPerSecond = value; }
        }

        [SerializeField]
        private int _charsPerSecond = 20;

        public bool playAutomatically
        {
            get { return _playAutomatically; }
            set { _playAutomatically = value; }
        }

        [SerializeField]
        private bool _playAutomatically = false;

        public UnityEvent onFinished
        {
            get { return _onFinished; }
        }

        [SerializeField]
        private UnityEvent _onFinished = new UnityEvent();

        private Text _targetText;

        private Text targetText
        {
            get
            {
                if (_targetText == null)
                {
                    _targetText = GetComponent<Text>();
                }

                return _targetText;
            }
        }

        private string _textCache;

        private Coroutine _playingCoroutine;
        private bool _pausing = false;

        void Awake()
        {
            // The cache is taken here only, so text assigned to the label later is not what gets
            // typed.
            _textCache = targetText.text;
            targetText.text = string.Empty;
        }

        void Start()
        {
            if (_playAutomatically)
            {
                Play();
            }
        }

        public void Play()
        {
            if (_playingCoroutine != null)
            {
                // Stopping the earlier coroutine keeps two reveals from appending to the same
                // label.
                StopCoroutine(_playingCoroutine);
            }

            _pausing = false;
            targetText.text = string.Empty;
            _playingCoroutine = StartCoroutine(TypeCoroutine());
        }

        public void Pause()
        {
            _pausing = true;
        }

        public void Resume()
        {
            _pausing = false;
        }

        public void Finish()
        {
            if (_playingCoroutine != null)
            {
                StopCoroutine(_playingCoroutine);
            }

            targetText.text = _textCache;
            onFinished.Invoke();
        }

        private IEnumerator TypeCoroutine()
        {
            // The displayed length doubles as the cursor into the cache. At the default 20
            // characters per second each character waits 0.05 s, and then the loop holds while
            // paused.
            while (targetText.text.Length < _textCache.Length)
            {
                targetText.text += _textCache[targetText.text.Length];
                yield return new WaitForSeconds(1f / _charsPerSecond);
                yield return new WaitWhile(() => _pausing);
            }

            onFinished.Invoke();
        }
    }
}
