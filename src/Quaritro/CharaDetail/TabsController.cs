/*
 * At Start, selects the first tab and wires the first two tabs to select themselves when clicked,
 * so the list needs at least two entries. SelectTab deactivates every tab before activating the
 * chosen one, which leaves exactly one active.
 */
using System.Collections.Generic;

namespace Quaritro.CharaDetail
{
    using UnityEngine;

    public class TabsController : MonoBehaviour
    {
        [SerializeField]
        private List<Tab> tabs;

        private void Start()
        {
            this.SelectTab(0);
            this.tabs[0].AddListener(() => { this.SelectTab(0); });
            this.tabs[1].AddListener(() => { this.SelectTab(1); });
        }


        private void SelectTab(int index)
        {
            this.tabs.ForEach((t) => { t.Active = false; });
            this.tabs[index].Active = true;
        }

    }
}
