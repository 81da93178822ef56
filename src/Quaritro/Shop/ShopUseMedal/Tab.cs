/*
 * Represents one tab as two buttons, one with the selected look and one with the unselected look.
 * Active shows one and hides the other, and AddListener puts the same callback on both, so a press
 * works in either state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Shop.ShopUseMedal
{
    public class Tab : MonoBehaviour
    {
        [SerializeField] Button tabActiveButton;
        [SerializeField] Button tabButton;

        bool _active;

        public bool Active {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                tabActiveButton.gameObject.SetActive(_active);
                tabButton.gameObject.SetActive(!_active);
            }
        }

        public void AddListener(UnityAction callback)
        {
            tabActiveButton.onClick.AddListener(callback);
            tabButton.onClick.AddListener(callback);
        }
    }
}
