/*
 * A single tab in the exchange shop tab bar that shows the group's tab name and reports its index
 * when clicked. SwitchState is called with the selected index: the tab whose stored index matches
 * shows its active image, and every other tab shows its inactive one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangeItemTab : MonoBehaviour
    {
        [SerializeField] private Button _tabButton;
        [SerializeField] private GameObject _activeImage;
        [SerializeField] private GameObject _inactiveImage;
        [SerializeField] private Text _activeText;
        [SerializeField] private Text _inactiveText;

        public Action<int> onTabClicked { private get; set; }

        private int _index;

        public void Initialize(int index, ShopExchangeItemDto dto)
        {
            _index = index;

            // Listeners are cleared so re-initialising a tab does not report clicks twice.
            _tabButton.onClick.RemoveAllListeners();
            _tabButton.onClick.AddListener(() =>
                {
                    if (onTabClicked != null)
                    {
                        onTabClicked(_index);
                    }
                }
            );
            _activeText.text = dto.tab_name;
            // Both states show the same name, since only the background image changes.
            _inactiveText.text = dto.tab_name;
        }

        public void SwitchState(int index)
        {
            // With this tab at index 2, SwitchState(2) shows the active image, while
            // SwitchState(0) shows the inactive one.
            _activeImage.SetActive(index == _index);
            _inactiveImage.SetActive(index != _index);
        }
    }
}
