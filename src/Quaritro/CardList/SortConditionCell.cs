/*
 * One toggle cell in the sort popup: the same label is written to both the on and off texts, and
 * Refresh shows whichever parent matches the toggle state.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.CardList
{
	/// <summary>
	/// 一つの絞り込み条件。
	/// </summary>
	public class SortConditionCell : MonoBehaviour
	{
		[SerializeField]
		private Text lbToggleOn;
		[SerializeField]
		private Text lbToggleOff;
		[SerializeField]
		private Toggle tgSelect;

		public void Set(bool isOn, string label, UnityEngine.Events.UnityAction<bool> onValueChanged)
		{
			lbToggleOn.text = label;
			lbToggleOff.text = label;

			if(onValueChanged != null)
			{
				// Listeners are added only when a callback is given; the second one keeps the on
				// and off views in step with taps.
				tgSelect.onValueChanged.AddListener(onValueChanged);
				tgSelect.onValueChanged.AddListener(newState => Refresh(newState));
			}

			// Runs after the listeners are attached, so if setting isOn changes the toggle's
			// value, the passed callback fires as well.
			Refresh(isOn);
		}

		private void Refresh(bool newState)
		{
			tgSelect.isOn = newState;
			lbToggleOn.transform.parent.gameObject.SetActive(newState);
			lbToggleOff.transform.parent.gameObject.SetActive(!newState);
		}
	}
}
