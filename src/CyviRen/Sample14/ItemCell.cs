/*
 * List cell that draws an ItemData by writing its name into a text field, finishing in a single
 * step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace CyviRen.Sample14 {
  /// <summary>
  /// 商品アイテムセル
  /// </summary>
  public class ItemCell : ItemListerCell<ItemData> {
    [SerializeField] private Text _nameText;

    protected override IEnumerator DrawData(ItemData data) {
      _nameText.text = data.name;
      yield break;
    }
  }
}
