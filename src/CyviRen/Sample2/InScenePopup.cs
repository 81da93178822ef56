/*
 * Popup placed in the scene that closes through HideSelf rather than a destroying call, so the
 * same instance keeps its state and can be shown again.
 */
using UnityEngine;

namespace CyviRen.Sample2
{
    public class InScenePopup : RALDATOR.UpperView.PopupBase
    {
        [SerializeField] private UnityEngine.UI.Button _closeButton = null;
        [SerializeField] private UnityEngine.UI.Text _messageText = null;

        private void Awake()
        {
            _closeButton.onClick.AddListener(delegate
            {
                HideSelf();
            });
        }

        /// <summary>
        /// Overwrites the text on every call; callers set it after each Show.
        /// </summary>
        public void SetMessage(string message)
        {
            _messageText.text = message;
        }
    }
}
