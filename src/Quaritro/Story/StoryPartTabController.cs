using System.Collections.Generic;
using Quaritro.Story.Card;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Story
{
    /// <summary>
    /// The story category tabs, in StoryPartCategory order, each with a badge showing its count.
    /// A tab whose category has no count is hidden.
    /// </summary>
    public class StoryPartTabController : MonoBehaviour
    {
        [SerializeField]
        private List<CharacterListTab> _tabs = null;
        [SerializeField]
        private List<Text> _badges = null;

        public void Initialize(Dictionary<StoryPartCategory, int> badgeCountList, UnityAction<StoryPartCategory> onToggle, StoryPartCategory currentTab)
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                // Tab index i is taken as the StoryPartCategory value, so _tabs and _badges must
                // follow the enum order.
                var part = (StoryPartCategory)i;
                int count;
                bool exists = badgeCountList.TryGetValue(part, out count);
                _tabs[i].gameObject.SetActive(exists);
                if (i < _badges.Count)
                {
                    // count is 0 for a missing category, so its badge hides along with its tab.
                    _badges[i].text = count.ToString();
                    _badges[i].gameObject.SetActive(count > 0);
                }
                // part is a fresh variable on each pass, so each listener selects its own tab.
                _tabs[i].AddListener(() =>
                {
                    SelectTab(part);
                    onToggle?.Invoke(part);
                });
            }
            SelectTab(currentTab);
        }

        private void SelectTab(StoryPartCategory part)
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Active = i == (int)part;
            }
        }
    }
}
