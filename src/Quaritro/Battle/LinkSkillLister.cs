using UnityEngine;
using RALDATOR.UI;

using Quaritro.Model;
namespace Quaritro.Battle
{

    /// <summary>
    /// Lists link skills and toggles an empty-state panel.
    /// </summary>
    public class LinkSkillLister : LayoutGroupItemLister<LinkSkillListerCell, LinkSkillInfo>
    {
        [SerializeField]
        private GameObject pnListIsEmpty;

        protected override void OnCreateCell(LinkSkillListerCell cell)
        {
        }

        public override void SetItemList(System.Collections.Generic.List<LinkSkillInfo> dataList)
        {
            // The base list is filled before the empty panel is toggled; a null list throws on
            // Count.
            base.SetItemList(dataList);
            // リストが空の場合、no data 表示があるなら表示
            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
