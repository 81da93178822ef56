/*
 * Carousel-based item list; cells need no extra setup when they are created.
 */
using RALDATOR.UI;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UpperView;

namespace CyviRen.Sample17 {
  /// <summary>
  /// アイテムを一覧表示するView（Carousel）
  /// </summary>
  public class ItemListerView : CarouselItemLister<ItemCell, ItemData> {
    protected override void OnCreateCell(ItemCell cell) {

    }
  }
}
