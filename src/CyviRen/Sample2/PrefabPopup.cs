/*
 * Prefab-made popup whose close button hides and destroys the instance, so anything typed is lost
 * and each opening starts fresh.
 */
using UnityEngine;

namespace CyviRen.Sample2
{
    public class PrefabPopup : RALDATOR.UpperView.PopupBase
    {
        [SerializeField] private UnityEngine.UI.Button _closeButton = null;
        [SerializeField] private UnityEngine.UI.Text _messageText = null;

        private void Awake()
        {
            _closeButton.onClick.AddListener(delegate
            {
                HideAndDestroySelf();
            });
        }

        public void SetMessage(string message)
        {
            _messageText.text = message;
        }
    }
}
