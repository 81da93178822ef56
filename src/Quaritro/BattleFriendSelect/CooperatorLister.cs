/*
 * A recycling scroll list of cooperator cells. It copies enemyColor into each cell as the cell is
 * created, and SetItemList shows the empty-list panel when the given list has no items.
 */
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.BattleFriendSelect
{
    public class CooperatorLister : RecycleScrollItemLister<CooperatorListerCell, Battle.CooperatorInfo>
    {
        [SerializeField]
        private GameObject pnListIsEmpty = null;
        public Card.CardType enemyColor;
        protected override void OnCreateCell(CooperatorListerCell cell)
        {
            cell.enemyColor = enemyColor;
        }

        public override void SetItemList(List<Battle.CooperatorInfo> dataList)
        {
            base.SetItemList(dataList);
            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
