/*
 * Draws one year button in the sort popup: both looks get the same year text, only the one
 * matching isSelected is shown, and a tap reports the year.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.RevivalList {
	public class RevivalSortPopupCell : MonoBehaviour {
		[SerializeField] Text _activeButtonText;
		[SerializeField] Text _inactiveButtonText;
		[SerializeField] GameObject _activeButtonObject;
		[SerializeField] GameObject _inactiveButtonObject;
		[SerializeField] Button _levelSelectButton;

		public void DrawData(int year, bool isSelected, UnityAction<int> onSelect) {
			var yearStr = year.ToString();
			_activeButtonText.text = yearStr;
			_inactiveButtonText.text = yearStr;

			_activeButtonObject.SetActive(isSelected);
			_inactiveButtonObject.SetActive(!isSelected);

			_levelSelectButton.onClick.AddSingleListener(() => {
				onSelect?.Invoke(year);
			});
		}
	}
}
