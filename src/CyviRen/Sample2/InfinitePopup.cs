/*
 * Popup that can open another copy of itself from a stored prototype, numbering each copy one
 * higher than the popup that opened it, and can spawn modeless views at random positions. SetData
 * must run after creation, because the show-popup handler reads _count and _prototype. The close
 * button and a background tap both hide and destroy this instance.
 */
using RALDATOR.UpperView;
using UnityEngine;

namespace CyviRen.Sample2
{
    public class InfinitePopup : PopupBase, IModalView
    {
        [SerializeField] private UnityEngine.UI.Button _showPopupButton = null;
        [SerializeField] private UnityEngine.UI.Button _showModelessObjectButton = null;
        [SerializeField] private UnityEngine.UI.Button _closeButton = null;
        [SerializeField] private UnityEngine.UI.Text _countText = null;
        [SerializeField] private ModelessUpperView _modelessPrototype = null;

        private int _count = 0;
        /// <summary>
        /// Stays null until SetData supplies it; each copy passes the same prototype on so the
        /// chain can keep growing.
        /// </summary>
        private InfinitePopup _prototype = null;

        private void Awake()
        {
            _showPopupButton.onClick.AddListener(delegate
            {
                var popup = UpperViewManager.CreateAndShow(_prototype);
                popup.SetData(_count + 1, _prototype);
            });

            _showModelessObjectButton.onClick.AddListener(delegate
            {
                var obj = UpperViewManager.CreateAndShow(_modelessPrototype, UpperViewMode.Modeless);
                // Random offset within ±600 on x and ±240 on y, so repeated modeless views do not
                // land on the same spot.
                obj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-600f, 600f), UnityEngine.Random.Range(-240f, 240f), 0f);
            });

            _closeButton.onClick.AddListener(delegate
            {
                HideAndDestroySelf();
            });
        }

        public void SetData(int count, InfinitePopup prototype)
        {
            _count = count;
            _prototype = prototype;
            _countText.text = $"これは <b><color=#ff0000>{count}</color></b> 番目のポップアップです。";
            // Caps nesting at ten: count 9 still enables the button, which opens count 10, and
            // count 10 disables it.
            _showPopupButton.interactable = count < 10;
        }

        /// <summary>
        /// Reached through IModalView; a background tap closes the popup the same way as the close
        /// button.
        /// </summary>
        public void OnTapBackground()
        {
            HideAndDestroySelf();
        }
    }
}
