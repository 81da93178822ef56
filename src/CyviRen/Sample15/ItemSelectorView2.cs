/*
 * Recycling scroll item selector where every item is selectable and new cells get no extra setup.
 */
using RALDATOR.UI;
using UnityEngine.UI;

namespace CyviRen.Sample15 {
  /// <summary>
  /// アイテムを表示するView 2（ScrollRect+RecycleScroll）
  /// </summary>
  public class ItemSelectorView2 : RecycleScrollItemSelector<ItemCell, ItemData> {
    public override bool IsSelectable(ItemData data) {
      return true;
    }
    
    protected override void OnCreateCell(ItemCell cell) {
      
    }
  }
}
