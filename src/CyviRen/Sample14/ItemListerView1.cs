/*
 * Layout-group-based item list whose cells get no extra setup on creation.
 */
using RALDATOR.UI;

namespace CyviRen.Sample14 {
  /// <summary>
  /// アイテムを一覧表示するView 1（LayoutGroup）
  /// </summary>
  public class ItemListerView1 : LayoutGroupItemLister<ItemCell, ItemData> {
    protected override void OnCreateCell(ItemCell cell) {
      
    }
  }
}
