/*
 * Builds a row of difficulty tabs from a list of tab data, cloning one template tab per entry.
 * Clones left from earlier calls are destroyed first, and each new tab is shifted right by its
 * difficulty value. Choosing a tab sends that tab's difficulty to the caller's callback.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds the data for one tab: its difficulty and an optional balloon label.
    /// </summary>
    public sealed class QuestAreaDifficultyTabInfo
    {
        public AreaDifficulty Difficulty { get; set; }
        public DifficultyAdditionalLabel AdditionalLabel { get; set; }
    }

    public class QuestAreaDifficultyTabsController : MonoBehaviour
    {
        [SerializeField]
        private QuestAreaDifficultyTabController _ptTab;

        public void Initialize(List<QuestAreaDifficultyTabInfo> tabInfos, Action<AreaDifficulty> callback, AreaDifficulty defaultActiveType)
        {
            // Removes the tabs from an earlier call; the template is skipped, and once hidden it
            // is not returned here at all.
            foreach(var tabObject in base.GetComponentsInChildren<QuestAreaDifficultyTabController>())
            {
                if(tabObject != this._ptTab)
                {
                    GameObject.Destroy(tabObject.gameObject);
                }
            }

            foreach(var tabInfo in tabInfos)
            {
                var tab = GameObject.Instantiate(this._ptTab, this._ptTab.transform.parent);
                // A tab that starts active calls callback during this loop, before later tabs are
                // created.
                tab.Initialize(tabInfo, defaultActiveType, (AreaDifficulty newDifficulty) =>
                {
                    callback(tabInfo.Difficulty);
                });
                var component = tab.GetComponent<RectTransform>();
                // The offset is 220 per difficulty value, so value 2 sits 440 right of the
                // template, whatever its place in the list.
                component.localPosition += new Vector3(220f * (int)tabInfo.Difficulty, 0f);
                tab.gameObject.SetActive(true);
            }
            // The template stays in the hierarchy, hidden, for later calls.
            this._ptTab.gameObject.SetActive(false);
        }
    }
}
