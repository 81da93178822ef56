/*
 * Keeps exactly one options tab selected, and starts on the first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Menu
{
    public class OptionTabController : MonoBehaviour
    {
        [SerializeField]
        private List<OptionTab> tabs;

        void Start()
        {
            // This needs at least three tabs. SelectTab deactivates every tab before activating
            // the chosen one, so only one stays active.
            SelectTab(0);
            tabs[0].AddListener(() =>
            {
                SelectTab(0);
            });

            tabs[1].AddListener(() =>
            {
                SelectTab(1);
            });


            tabs[2].AddListener(() =>
            {
                SelectTab(2);
            });
        }



        private void SelectTab(int index)
        {
            this.tabs.ForEach(t => t.Active = false);
            this.tabs[index].Active = true;
        }
    }
}
