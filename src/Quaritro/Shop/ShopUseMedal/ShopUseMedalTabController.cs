/*
 * Turns a list of Tab components into the medal shop's tab bar. Initialize highlights the starting
 * index and wires each of the first four tabs. Pressing a tab other than the current one records
 * its index, has the scene's ShopUseMedalController refresh for the matching TabType, then moves
 * the highlight. All tabs are made visible at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Shop.ShopUseMedal
{
    public class ShopUseMedalTabController : MonoBehaviour
    {
        /// <summary>
        /// Needs at least four entries; indexes 0 to 3 stand for Card, Jewel, BGM and Voice.
        /// </summary>
        [SerializeField] List<Tab> tabs;

        /// <summary>
        /// Index of the highlighted tab; pressing that tab again returns early without a refresh.
        /// </summary>
        int _currentIndex;

        public void Initialize(int index = 0)
        {
            _currentIndex = index;
            SelectTab(index);
            tabs[0].AddListener(() =>
            {
                if(_currentIndex == 0)
                {
                    return;
                }

                _currentIndex = 0;
                // The controller is found by a scene search. Its Refresh runs before the highlight
                // moves.
                FindObjectOfType<ShopUseMedalController>().Refresh(TabType.Card);
                SelectTab(0);
            });

            tabs[1].AddListener(() =>
            {
                if(_currentIndex == 1)
                {
                    return;
                }

                _currentIndex = 1;
                FindObjectOfType<ShopUseMedalController>().Refresh(TabType.Jewel);
                SelectTab(1);
            });

            tabs[2].AddListener(() =>
            {
                if(_currentIndex == 2)
                {
                    return;
                }

                _currentIndex = 2;
                FindObjectOfType<ShopUseMedalController>().Refresh(TabType.BGM);
                SelectTab(2);
            });

            tabs[3].AddListener(() =>
            {
                if(_currentIndex == 3)
                {
                    return;
                }

                _currentIndex = 3;
                FindObjectOfType<ShopUseMedalController>().Refresh(TabType.Voice);
                SelectTab(3);
            });

            foreach (var t in tabs)
            {
                t.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Turns every tab off, then one on, so exactly one tab shows as active.
        /// </summary>
        private void SelectTab(int index)
        {
            tabs.ForEach(t => t.Active = false);
            tabs[index].Active = true;
        }
    }
}
