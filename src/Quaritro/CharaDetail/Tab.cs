/*
 * A tab with one button shown while active, another shown while inactive, and a content object
 * shown only while active. AddListener registers the callback on both buttons, so a click works in
 * either state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.CharaDetail
{
    public class Tab : MonoBehaviour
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
            get { return this._active; }
            set
            {
                this._active = value;
                tabActiveButton.gameObject.SetActive(_active);
                tabButton.gameObject.SetActive(!_active);
                content.SetActive(_active);
            }
        }

        public void AddListener(UnityEngine.Events.UnityAction callback)
        {
            this.tabActiveButton.onClick.AddListener(callback);
            this.tabButton.onClick.AddListener(callback);
        }
    }
}
