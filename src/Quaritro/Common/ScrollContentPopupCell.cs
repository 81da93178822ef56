/*
 * Draws one condition row of the scroll content popup from its data entry and completes in a
 * single step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Common
{
    public class ScrollContentPopupCell : ItemListerCell<ScrollContentPopupData>
    {
        [SerializeField] private GameObject _grayObject;
        [SerializeField] private GameObject _clearObject;
        [SerializeField] private Text _conditionText;
        [SerializeField] private Text _buttonText;

        [SerializeField] private Button _conditionButton;
        
        protected override IEnumerator DrawData(ScrollContentPopupData data)
        {
            // Both overlays follow is_clear, so a cleared row shows both and an uncleared row
            // shows neither.
            _grayObject.SetActive(data.is_clear);
            _clearObject.SetActive(data.is_clear);
            
            // The button appears only for rows that are not yet cleared and have button text.
            _conditionButton.gameObject.SetActive(!data.is_clear && !string.IsNullOrEmpty(data.button_text));
            
            _conditionText.text = data.condition_description;
            _buttonText.text = data.button_text;

            // Old listeners are removed so a redrawn cell runs only the current data's action; a
            // null onClick does nothing.
            _conditionButton.onClick.RemoveAllListeners();
            _conditionButton.onClick.AddListener(() =>
            {
                data.onClick?.Invoke();
            });
            yield break;
        }
    }
}
