/*
 * Recycling scroll item list; newly created cells need no extra setup here.
 */
using RALDATOR.UI;
using UnityEngine.UI;

namespace CyviRen.Sample14 {
  /// <summary>
  /// アイテムを一覧表示するView 2（ScrollRect+RecycleScroll）
  /// </summary>
  public class ItemListerView2 : RecycleScrollItemLister<ItemCell, ItemData> {
    protected override void OnCreateCell(ItemCell cell) {
      
    }
  }
}
