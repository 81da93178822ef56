/*
 * Sets up two item selectors with the same generated list. View 1 logs the name of a tapped item.
 * View 2 logs how many items are selected each time its selection changes. The listeners are
 * registered before SetItemList is called on either view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample15 {
  /// <summary>
  /// サンプル15
  /// </summary>
  public class Sample15Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;
    [SerializeField] private ItemSelectorView1 _itemSelectorView1;
    [SerializeField] private ItemSelectorView2 _itemSelectorView2;
    [SerializeField] private int _itemCount;

    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });
      _itemSelectorView1.onTapItem.AddListener((cell, data) => {
        Debug.Log("ItemSelectorView1 Tapped:" + data.name);
      });
      _itemSelectorView2.onChangeSelection.AddListener((dataList) => {
        Debug.Log("ItemSelectorView2 Selected Count:" + dataList.Count);
      });
      
      var itemList = new List<ItemData>();
      for (int i = 0; i < _itemCount; i++) {
        // Ids run from 1 to _itemCount. For example, a count of 4 gives ids 1 to 4, each named
        // with the prefix plus its id.
        int id = i + 1;
        itemList.Add(new ItemData(id, "アイテム" + id));
      }

      _itemSelectorView1.SetItemList(itemList);
      _itemSelectorView2.SetItemList(itemList);
      yield break;
    }
  }
}
