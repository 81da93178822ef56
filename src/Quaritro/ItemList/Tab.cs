/*
 * Represents one tab as a pair of buttons, showing the active button or the normal button
 * depending on Active.
 */
namespace Quaritro.ItemList
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class Tab : MonoBehaviour
    {
        [SerializeField]
        private Button tabActiveButton;
        [SerializeField]
        private Button tabButton;

        private bool _active;

        public bool Active
        {
            get
            {
                return _active;
            }
            // Setting Active always reapplies both visibilities, so the two buttons are never
            // shown at the same time.
            set
            {
                _active = value;
                tabActiveButton.gameObject.SetActive(_active);
                tabButton.gameObject.SetActive(!_active);
            }
        }

        /// <summary>
        /// The callback is added to both buttons, so a click reaches it whether the tab is active
        /// or not.
        /// </summary>
        public void AddListener(UnityAction callback)
        {
            tabActiveButton.onClick.AddListener(callback);
            tabButton.onClick.AddListener(callback);
        }
    }
}
