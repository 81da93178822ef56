/*
 * Sizes this RectTransform's width to fit a Text label, snapping to the smallest configured
 * candidate width that holds it. SetString measures the label's preferred width plus a margin on
 * each side. When no candidate is wide enough, it uses the last candidate and lets best fit shrink
 * the font instead. Update calls SetString whenever the label's text differs from what it last
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace RALDATOR.UI
{
    /// <summary>
    /// ラベルの幅を変化させる
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class VariableTextContainer : MonoBehaviourWithInit
    {
        [SerializeField]
        private Text _targetText;
        [SerializeField]
        private float _minMargin;
        /// <summary>候補となる横幅</summary>
        [SerializeField]
        private float[] _candidateWidths;

        private RectTransform _rectTransform;
        private ContentSizeFitter _sizeFitter;

        public float minMargin
        {
            get { return _minMargin; }
            set { _minMargin = value; }
        }

        public float[] candidateWidths
        {
            get { return _candidateWidths; }
            set { _candidateWidths = value; }
        }

        public float width
        {
            get
            {
                InitIfNeeded();
                return _rectTransform.sizeDelta.x;
            }
            set
            {
                InitIfNeeded();
                var tmpCandidateWidths = candidateWidths;
                // The given value temporarily becomes the only candidate so that SetString sizes
                // to it, and the list is restored afterwards.
                candidateWidths = new float[] { value };
                SetString(_targetText.text);
                candidateWidths = tmpCandidateWidths;
            }
        }

        protected override void Init()
        {
            _rectTransform = GetComponent<RectTransform>();

            if (_sizeFitter == null)
            {
                // Added to the label so that its preferred width drives its own size while a
                // candidate fits.
                _sizeFitter = _targetText.gameObject.AddComponent<ContentSizeFitter>();
                _sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                _sizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
        }

        private string _prevText;

        void Update()
        {
            InitIfNeeded();

            // テキストに変更があったら正しいサイズに直す
            if (_targetText.text != _prevText)
            {
                SetString(_targetText.text);
            }
        }

        /// <summary>
        /// テキストを変更すると最適な横幅に変更する
        /// 変更後の横幅を返す
        /// </summary>
        public float SetString(string str)
        {
            InitIfNeeded();

            _prevText = str;

            _sizeFitter.enabled = true;
            _targetText.resizeTextForBestFit = false;
            _targetText.text = str;
            // Example: preferred 150, margin 10 and candidates {100, 200} give a content width of
            // 170, so the width is 200. A preferred width of 250 gives 270, no candidate fits, and
            // the last one, 200, is used with the text box set to 180.
            var contentWidth = _targetText.preferredWidth + (minMargin * 2);
            var width = contentWidth;

            // With no candidates, the container takes the measured content width exactly.
            if (candidateWidths != null && candidateWidths.Length > 0)
            {
                // ぴったりの長さにできる方一番小さいやつに合わす
                width = candidateWidths
                    .OrderBy(n => n)
                    .FirstOrDefault(n => n >= contentWidth);

                // できなかったら最後の候補で放り込んで調整
                if (width <= 0)
                {
                    // FirstOrDefault yields 0 when nothing fits. The last candidate is taken in
                    // array order, not in sorted order.
                    width = candidateWidths.Last();
                    _sizeFitter.enabled = false;
                    _targetText.resizeTextForBestFit = true;
                    _targetText.resizeTextMinSize = 1;
                    _targetText.resizeTextMaxSize = _targetText.fontSize;
                    _targetText.rectTransform.sizeDelta = new Vector2(width - (minMargin * 2), _targetText.rectTransform.sizeDelta.y);
                }
            }

            _rectTransform.sizeDelta = new Vector2(width, _rectTransform.sizeDelta.y);

            return width;
        }
    }
}
