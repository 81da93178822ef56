/*
 * Keeps one tab in a list selected at a time, initialising every tab and selecting the first when
 * it wakes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.FriendList
{
    public class TabGroup : MonoBehaviour
    {
        [SerializeField] private List<Tab> tabs;

        private void Awake()
        {
            tabs.ForEach(t => t.Init(this));
            // Needs at least one tab in the list.
            SelectTab(tabs[0]);
        }

        public void SelectTab(Tab tab)
        {
            // Selects only the given tab; a tab not in the list leaves all of them unselected.
            tabs.ForEach(t => t.Active = t == tab);
        }
    }
}
