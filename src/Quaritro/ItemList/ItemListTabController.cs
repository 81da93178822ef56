/*
 * Connects three tabs to the item list. Clicking a tab redraws ItemListController with the
 * recovery, growth or others category and marks that tab active.
 */
namespace Quaritro.ItemList
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    public class ItemListTabController : MonoBehaviour
    {
        [SerializeField]
        private List<Tab> tabs;

        /// <summary>
        /// The list must hold at least three tabs. Tab 0 is marked active at start without a
        /// redraw, which matches the recovery category that GetAndRefresh uses by default.
        /// </summary>
        private void Start()
        {
            SelectTab(value: 0);
            tabs[0].AddListener
            (() =>
             {
                 FindObjectOfType<ItemListController>().Refresh(ItemCategory.recovery);
                 SelectTab(value: 0);
             }
            );
            tabs[1].AddListener
            (() =>
             {
                 FindObjectOfType<ItemListController>().Refresh(ItemCategory.growth);
                 SelectTab(value: 1);
             }
            );
            tabs[2].AddListener
            (() =>
             {
                 FindObjectOfType<ItemListController>().Refresh(ItemCategory.others);
                 SelectTab(value: 2);
             }
            );
        }

        private void SelectTab(int value)
        {
            // Every tab is cleared first so that only the chosen one ends up active. An index
            // outside the list throws.
            tabs.ForEach((t) => t.Active = false);
            tabs[value].Active = true;
        }
    }
}
