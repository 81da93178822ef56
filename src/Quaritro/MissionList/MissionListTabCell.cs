/*
 * Displays one tab of the mission group bar: the group's short name on an active and an inactive
 * button, plus a new-count badge. Clicking the inactive button raises onTabEvent with this cell's
 * group id, and SwitchTabState decides which button is visible.
 */
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.MissionList
{
	public class MissionListTabCell : MonoBehaviour
	{
		public class OnTabEvent : UnityEvent<int> { }

		public OnTabEvent onTabEvent { get { return this._onTabEvent; } }

		[SerializeField]
		private Button _activeButton;
		[SerializeField]
		private Text _activeButtonText;
		[SerializeField]
		private Button _inactiveButton;
		[SerializeField]
		private Text _inactiveButtonText;
		[SerializeField]
		private Text _newCountText;
		[SerializeField]
		private GameObject _newCountObject;

		private int _missionGroupId;
		private OnTabEvent _onTabEvent = new OnTabEvent();

		/// <summary>
		/// The click listener is replaced on each call, so re-initializing does not raise the event
		/// twice; the badge is hidden when newCount is 0 or less.
		/// </summary>
		public void Initialize(MMissionGroup missionGroup, int newCount)
		{
			this._missionGroupId = missionGroup.m_mission_group_id;

			this._activeButtonText.text = missionGroup.short_name;
			this._inactiveButtonText.text = missionGroup.short_name;

			this._inactiveButton.onClick.RemoveAllListeners();
			this._inactiveButton.onClick.AddListener(() => 
			{
				this._onTabEvent.Invoke(this._missionGroupId);
			});

			this._newCountText.text = newCount.ToString();
			this._newCountObject.SetActive(newCount > 0);
		}

		/// <summary>
		/// Only the cell whose id matches shows its active button, which gets no click handler
		/// here, so tapping the current tab raises nothing.
		/// </summary>
		public void SwitchTabState(int missionGroupId)
		{
			var isActive = missionGroupId == this._missionGroupId;

			this._activeButton.gameObject.SetActive(isActive);
			this._inactiveButton.gameObject.SetActive(!isActive);
		}
	}
}
