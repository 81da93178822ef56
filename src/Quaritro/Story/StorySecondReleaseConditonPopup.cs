/*
 * Fills a popup with a title, a description and one cell per condition, cloned from the template
 * cell. Each cell's button runs its condition's action and then closes the popup, as does the
 * close button. The back key goes through the close button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story
{
    /// <summary>
    /// Lists the conditions for opening a story, one cell each, copied from a hidden template.
    /// Following a condition's button closes the popup.
    /// </summary>
    public class StorySecondReleaseConditonPopup : PopupBase
    {
        [SerializeField]
        private Text _title;
        [SerializeField]
        private Text _description;
        [SerializeField]
        private StorySecondReleaseConditonCell _cell;
        [SerializeField]
        private Button _closeButton;

        private List<StorySecondReleaseConditonCell> _cells = new List<StorySecondReleaseConditonCell>();

        public void Initialize(string title, string description, params StorySecondReleaseConditonCell.CellData[] conditions)
        {
            _title.text = title;
            _description.text = description;
            // Cells from an earlier Initialize are destroyed first, so calling it again replaces
            // the list instead of adding to it.
            foreach (var cell in _cells)
            {
                Destroy(cell.gameObject);
            }
            _cells.Clear();
            foreach (var condition in conditions)
            {
                // Each clone goes under the template's parent, joining its layout, and is
                // activated explicitly because the template may already be hidden.
                var cell = Instantiate(_cell, _cell.transform.parent);
                cell.gameObject.SetActive(true);
                cell.SetData(condition, () => HideAndDestroySelf());
                _cells.Add(cell);
            }
            // The template stays in the hierarchy only as a source for clones, so it is hidden.
            _cell.gameObject.SetActive(false);
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => HideAndDestroySelf());
        }

        /// <summary>
        /// The back key acts like the close button.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
