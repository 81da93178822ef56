/*
 * Shows a CanvasGroup overlay while its ScrollRectEx is dragged or scrolling. The overlay starts
 * invisible, fades in when a drag starts, and fades out only after both dragging and scrolling
 * have ended, so a scroll that continues after the finger lifts keeps it visible.
 */
using DG.Tweening;
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro {

    [RequireComponent(typeof(CanvasGroup))]
    public class ShowDuringScrollGroup : MonoBehaviour {
        [SerializeField] ScrollRectEx _scrollRect;
        [SerializeField] float _fadeDuration = 0.2f;

        CanvasGroup _canvasGroup;
        bool _dragging;
        bool _scrolling;
        
        void Awake() {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0.0f;
            // Nothing in this class turns interactable back on.
            _canvasGroup.interactable = false;
            _dragging = false;
            _scrolling = false;
            _scrollRect.onStartDrag.AddListener(() => {
                _dragging = true;
                _canvasGroup.DOFade(1, _fadeDuration);
            });

            // Scroll start only records state and does not fade in.
            _scrollRect.onStartScroll.AddListener(() => {
                _scrolling = true;
            });

            _scrollRect.onEndDrag.AddListener(() => {
                _dragging = false;
                if (!_scrolling) {
                    _canvasGroup.DOFade(0, _fadeDuration);
                }
            });

            _scrollRect.onEndScroll.AddListener(() => {
                _scrolling = false;
                if (!_dragging) {
                    _canvasGroup.DOFade(0, _fadeDuration);
                }
            });
        }
    }
}
