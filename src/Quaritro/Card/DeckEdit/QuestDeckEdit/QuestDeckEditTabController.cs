/*
 * Builds the deck tabs from a hidden template and reports which tab gets switched on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckEditTabController : MonoBehaviour
    {
        [SerializeField] private GameObject TabObject;
        private List<GameObject> tabs = new List<GameObject>();

        /// <summary>
        /// Makes one tab per team, stacked 110 units apart. The one for the main team starts
        /// switched on. The tabs are made once; a later refresh keeps them and the one chosen.
        /// </summary>
        public void Initialize(QuestDeckListDto deckList, System.Action<int> callback)
        {
            if (tabs.Count > 0)
            {
                return;
            }

            for (int i = 0; i < deckList.deck_list.Count; ++i)
            {
                var deckTab = Instantiate(TabObject, TabObject.transform.parent);
                tabs.Add(deckTab);
                // Inactive labels are included. The first label shows while the tab is off and the
                // second while it is on.
                var labelList = deckTab.GetComponentsInChildren<Text>(true);

                foreach (var label in labelList)
                {
                    // The tab text is the external string routine_deck_edit_tab formatted with i +
                    // 1, so the first tab shows 1.
                    label.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_edit_tab"), i + 1);
                }
                labelList[0].gameObject.SetActive(deckList.deck_list[i].deck_number != deckList.default_quest_deck_number);
                labelList[1].gameObject.SetActive(deckList.deck_list[i].deck_number == deckList.default_quest_deck_number);

                var toggle = deckTab.GetComponent<Toggle>();
                toggle.isOn = deckList.deck_list[i].deck_number == deckList.default_quest_deck_number;
                // The index is copied so that each listener reports its own tab.
                var deckIndex = i;
                toggle.onValueChanged.AddListener(isOn =>
                    {
                        labelList[0].gameObject.SetActive(!isOn);
                        labelList[1].gameObject.SetActive(isOn);
                        // Only a tab being switched on calls back, so a tab switching off causes
                        // no redraw.
                        if (isOn && null != callback)
                        {
                            callback(deckIndex);
                        }
                    });

                var rect = deckTab.GetComponent<RectTransform>();
                rect.localPosition += (new Vector3(0, -110 * i));
            }
            // The template itself is hidden after cloning.
            TabObject.SetActive(false);
        }
    }
}
