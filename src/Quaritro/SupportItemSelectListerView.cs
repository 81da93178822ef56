/*
 * Joins every created cell to one ToggleGroup and relays the cells' three events to the view's own
 * actions. Each action is null-checked when a cell fires rather than when the cell is created, so
 * the actions can be assigned before or after the list is built.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro
{
    public class SupportItemSelectListerView : LayoutGroupItemLister<SupportItemSelectContentCell, SupportItemCellData>
    {
        [SerializeField] ToggleGroup _toggleGroup;

        public Action onToggleValueChange { private get; set; } //ダイアログに対して通知
        public Action onToggleClick { private get; set; } //ダイアログに対して通知
        public Action onDisabledToggleClick { private get; set; } //ダイアログに対して通知

        protected override void OnCreateCell(SupportItemSelectContentCell cell)
        {
            cell.SetToggleGroup(_toggleGroup);
            cell.onToggleValueChange = () =>
            {
                if (onToggleValueChange != null)
                {
                    onToggleValueChange();
                }
            };
            cell.onToggleClick = () =>
            {
                if (onToggleClick != null)
                {
                    onToggleClick();
                }
            };
            cell.onDisabledToggleClick = () =>
            {
                if (onDisabledToggleClick != null)
                {
                    onDisabledToggleClick();
                }
            };
        }
    }
}
