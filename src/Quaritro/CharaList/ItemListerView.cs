/*
 * Character list laid out by a layout group. It shows the empty-state panel when the given list
 * has no entries.
 */
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace Quaritro.CharaList {
  public class ItemListerView : RALDATOR.UI.LayoutGroupItemLister<ItemCell, CharaListDto.Chara> {
    [SerializeField] GameObject pnListIsEmpty;    

    /// <summary>
    /// セルを初期化したときに呼ばれる。
    /// </summary>
    protected override void OnCreateCell(ItemCell cell) {
    }

    /// <summary>
    /// 表示するリストを設定する。
    /// </summary>
    public override void SetItemList(List<CharaListDto.Chara> dataList) {
      base.SetItemList(dataList);
      
      //キャラが0件の場合の表記を表示
      pnListIsEmpty.SetActive(dataList.Count == 0);
    }
  }
}
