/*
 * Defines the cell and the recycling list view for the story-finish bonus popup. Each cell writes
 * a bonus's name and formatted count, toggles its divider line, then waits for its icon to finish
 * drawing.
 */
using UnityEngine.UI;
using UnityEngine;
using RALDATOR.UI;
using RALDATOR.UpperView;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Common;
using Quaritro.Model;

namespace Quaritro.ScriptEngine
{
    /// <summary>
    /// Item view cell.
    /// </summary>
    public class StoryFinishBonusListerCell : ItemListerCell<GiveBonus>
    {
        [SerializeField]
        private Text _lbName;
        [SerializeField]
        private Text _lbCount;
        [SerializeField]
        private BonusIcon _icon;
        [SerializeField]
        private GameObject _goLine;

        protected override IEnumerator DrawData(GiveBonus data)
        {
            _lbName.text = data.Name;
            // The count is inserted into a text template fetched by key from
            // ExternalTextController, so the wording comes from that text data and not from this
            // code.
            _lbCount.text = string.Format(ExternalTextController.Instance.GetText("routine_deck_select_bonus_count"), data.give_count);
            if (_goLine != null)
            {
                // Only the item flagged IsLast hides its line, so the dividers appear between
                // items and not after the final one.
                _goLine.SetActive(!data.IsLast);
            }
            yield return _icon.DrawData(data, false, true, false, null);
        }
    }

    /// <summary>
    /// Item view.
    /// </summary>
    public class StoryFinishBonusListerView : RecycleScrollItemLister<StoryFinishBonusListerCell, GiveBonus>
    {
        protected override void OnCreateCell(StoryFinishBonusListerCell cell)
        {
        }
    }
}
