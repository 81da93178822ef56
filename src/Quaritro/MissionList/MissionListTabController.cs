/*
 * Builds one tab per mission group from the list data by cloning a hidden prototype cell into a
 * grid, and routes each tab's click to the scene controller's onTabEvent. Groups with no master
 * row, and beginner-type groups, get no tab. SelectTab later passes the chosen group id to every
 * cell in the grid so each one can set its own state.
 */
using UnityEngine;
using Quaritro.Model;
using System.Linq;

namespace Quaritro.MissionList {
    public class MissionListTabController : MonoBehaviour {
        [SerializeField]
        private Transform _tabGrid;
        [SerializeField]
        private MissionListTabCell _tabPrototype;

        public void Initialize(MissionListSceneController controller, MissionListsDto dto) {
            // The prototype stays in the grid but hidden. Every other child is destroyed, so
            // calling Initialize again replaces the tabs instead of adding more.
            _tabPrototype.gameObject.SetActive(false);
            foreach (Transform cell in _tabGrid) {
                if (cell == _tabPrototype.transform) continue;
                Destroy(cell.gameObject);
            }

            foreach (var missionGroup in dto.mission_lists) {
                var m_mission_group_master = MasterDataRepository.missionGroup.FindOne(missionGroup.m_mission_group_id);

                if (m_mission_group_master == null) continue;

                if (m_mission_group_master.display_type.Equals(MMissionGroup.DisplayType.beginner.ToString())) {
                    continue;
                }

                var tab =
                    Instantiate(_tabPrototype, _tabGrid).GetComponent<MissionListTabCell>();
                // The count passed on is the number of missions in this group whose status is 1.
                tab.Initialize(m_mission_group_master, missionGroup.mission_list.Where(x => x.status == 1).Count());
                // A fresh clone could carry listeners from the prototype, so they are cleared
                // before the forwarding listener is added.
                tab.onTabEvent.RemoveAllListeners();
                tab.onTabEvent.AddListener(missionGroupId => controller.onTabEvent.Invoke(missionGroupId));
                tab.gameObject.SetActive(true);
            }
        }

        public void SelectTab(int missionGroupId) {
            // The loop covers every child, the hidden prototype included.
            foreach (Transform transform in _tabGrid) {
                var tab = transform.GetComponent<MissionListTabCell>();
                tab.SwitchTabState(missionGroupId);
            }
        }
    }
}
