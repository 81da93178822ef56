/*
 * Layout-group-based item selector where every item is selectable and new cells get no extra
 * setup.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace CyviRen.Sample15 {
  /// <summary>
  /// アイテムを表示するView 1（LayoutGroup）
  /// </summary>
  public class ItemSelectorView1 : LayoutGroupItemSelector<ItemCell, ItemData> {
    public override bool IsSelectable(ItemData data) {
      return true;
    }
    
    protected override void OnCreateCell(ItemCell cell) {
      
    }
  }
}
