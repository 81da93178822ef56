/*
 * Recycling scroll selector for characters, where selectability depends only on chara_id. For
 * example, ids 5 and 10 are blocked while 4 is allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace CyviRen.Sample16 {
  /// <summary>
  /// キャラ選択View
  /// </summary>
  public class CharaSelectorView : RecycleScrollItemSelector<CharaSelectorCell, CharaSelectorData> {
    public override bool IsSelectable(CharaSelectorData data) {
      // chara_id = 5の倍数は選択不可
      return data.chara_id % 5 != 0;
    }

    protected override void OnCreateCell(CharaSelectorCell cell) {
    }
  }
}
