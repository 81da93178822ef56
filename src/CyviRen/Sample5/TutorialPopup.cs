/*
 * Popup that forwards close-button clicks to a public UnityEvent instead of closing itself, so the
 * owner decides whether to hide it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample5
{
    public class TutorialPopup : PopupBase
    {
        [SerializeField] private Button _closeButton = null;
        [SerializeField] private UnityEvent _onTapCloseButton = new UnityEvent();

        public UnityEvent onTapCloseButton => _onTapCloseButton;
        public Button closeButton => _closeButton;

        private void Awake()
        {
            closeButton.onClick.AddListener(delegate
            {
                // Nothing is hidden here; only the event's listeners act on the click.
                onTapCloseButton.Invoke();
            });
        }
    }
}
