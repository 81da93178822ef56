/*
 * Lists combo skill entries in a layout group and shows a placeholder panel when the list has no
 * entries.
 */
using System.Collections.Generic;
using Quaritro.Model;
using RALDATOR.UI;

namespace Quaritro.Battle
{
    /// <summary>
    /// コンボスキルリスト
    /// </summary>
    public class CardComboSkillLister : LayoutGroupItemLister<CardComboSkillListerCell, CardComboSkillInfo>
    {
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject pnListIsEmpty;
        
        protected override void OnCreateCell(CardComboSkillListerCell cell) { }

        public override void SetItemList(List<CardComboSkillInfo> dataList)
        {
            base.SetItemList(dataList);
            // The empty panel is switched on only when the new list has no items, and switched off
            // otherwise.
            pnListIsEmpty.SetActive(dataList.Count == 0);
        }
    }
}
