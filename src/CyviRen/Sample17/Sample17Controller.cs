/*
 * On entry, wires the back button, moves the _carousel field to position 2 and fills the carousel
 * item list with _itemCount generated items. Ids start at 1 and each name is the prefix plus the
 * id, so a count of 3 gives items 1, 2 and 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample17 {
  /// <summary>
  /// サンプル17
  /// </summary>
  public class Sample17Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;
    [SerializeField] private Carousel _carousel;
    [SerializeField] private ItemListerView _itemListerView;
    [SerializeField] private int _itemCount;

    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });
      _carousel.ScrollTo(2, true);

      var itemList = new List<ItemData>();
      for (int i = 0; i < _itemCount; i++) {
        int id = i + 1;
        itemList.Add(new ItemData(id, "アイテム" + id));
      }
      _itemListerView.SetItemList(itemList);
      yield break;
    }
  }
}
