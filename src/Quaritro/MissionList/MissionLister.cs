/*
 * Lists missions through the base lister and, after each new list, shows the empty-list panel only
 * when the list has no missions.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaritro.Model;

namespace Quaritro.MissionList {
    public class MissionLister : RALDATOR.UI.LayoutGroupItemLister<MissionListerCell, UMission> {
        [SerializeField] private GameObject pnListIsEmpty;

        protected override void OnCreateCell(MissionListerCell cell) {
        }

        public override void SetItemList(List<UMission> dataList) {
            base.SetItemList(dataList);
            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
