/*
 * One tab made of two buttons, one drawn when the tab is selected and one when it is not. Active
 * switches which of the two is shown, and Interactable enables or disables both together. Clicking
 * either button asks the owning group to select this tab, and extra callbacks are attached to both
 * so they fire whichever one is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.FriendList
{
    public class Tab : MonoBehaviour
    {
        [SerializeField] private Button tabActiveButton;
        [SerializeField] private Button tabButton;
        [SerializeField] private TabGroup _tabGroup;

        private bool _active;
        private bool _interactable = true;

        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                tabActiveButton.gameObject.SetActive(_active);
                // Exactly one of the two buttons is visible at a time.
                tabButton.gameObject.SetActive(!_active);
            }
        }

        public bool Interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                tabActiveButton.interactable = _interactable;
                tabButton.interactable = _interactable;
            }
        }

        /// <summary>
        /// Exposes only the unselected-state button.
        /// </summary>
        public Button TabButton => tabButton;

        private void Start()
        {
            tabActiveButton.onClick.AddListener(() => _tabGroup.SelectTab(this));
            tabButton.onClick.AddListener(() => _tabGroup.SelectTab(this));
        }

        /// <summary>
        /// Called by the group to set its owner and wire both buttons to select this tab.
        /// </summary>
        public void Init(TabGroup tabGroup)
        {
            _tabGroup = tabGroup;
            tabActiveButton.onClick.AddListener(() => _tabGroup.SelectTab(this));
            tabButton.onClick.AddListener(() => _tabGroup.SelectTab(this));
        }

        public void AddListener(UnityEngine.Events.UnityAction callback)
        {
            tabActiveButton.onClick.AddListener(callback);
            tabButton.onClick.AddListener(callback);
        }
    }
}
