/*
 * Drives one tab of the options screen: a selected-look button, an unselected-look button and a
 * content object, all shown or hidden by the Active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Quaritro.Menu
{
    public class OptionTab : MonoBehaviour
    {
        [SerializeField]
        private Button tabActiveButton;
        [SerializeField]
        private Button tabButton;
        [SerializeField]
        private GameObject content;

        private bool _active;
        
        public bool Active
        {
            get
            {
                return this._active;
            }

            set
            {
                // Exactly one of the two buttons is visible at a time, and the content is shown
                // only while the tab is selected.
                _active = value;
                this.tabActiveButton.gameObject.SetActive(_active);
                this.tabButton.gameObject.SetActive(!_active);
                this.content.SetActive(_active);
            
            }
        }

        public void AddListener(UnityAction callback)
        {
            // The callback goes on both buttons, so it fires whichever look is currently visible.
            this.tabActiveButton.onClick.AddListener(callback);
            this.tabButton.onClick.AddListener(callback);
        }

    }
}
