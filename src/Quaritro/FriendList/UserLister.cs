/*
 * Recycling scroll list of users that also shows an empty-list panel when there are no entries.
 */
using System.Collections.Generic;
using RALDATOR.UI;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.FriendList
{
    public class UserLister : RecycleScrollItemLister<UserListerCell, ListUserData>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;
        protected override void OnCreateCell(UserListerCell cell)
        {
        }

        public override void SetItemList(System.Collections.Generic.List<Model.ListUserData> dataList)
        {
            // The base list is filled first; the panel then shows only for an empty list.
            base.SetItemList(dataList);

            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
