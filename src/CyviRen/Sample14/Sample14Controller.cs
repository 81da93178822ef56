/*
 * Fills two list views, one built on a layout group and one on a recycling scroll, with the same
 * generated items. OnEnterScene wires the back button, builds _itemCount entries and hands the
 * same list object to both views.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample14 {
  /// <summary>
  /// サンプル14
  /// </summary>
  public class Sample14Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;
    [SerializeField] private ItemListerView1 _itemListView1;
    [SerializeField] private ItemListerView2 _itemListView2;
    [SerializeField] private int _itemCount;

    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });

      var itemList = new List<ItemData>();
      for (int i = 0; i < _itemCount; i++) {
        // Ids start at 1: with _itemCount 3 the items are 1, 2 and 3, each named with the prefix
        // plus its id. A count of 0 or less gives an empty list.
        int id = i + 1;
        itemList.Add(new ItemData(id, "アイテム" + id));
      }
      _itemListView1.SetItemList(itemList);
      _itemListView2.SetItemList(itemList);
      yield break;
    }
  }
}
