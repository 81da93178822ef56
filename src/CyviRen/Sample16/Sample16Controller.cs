/*
 * Character selection screen over 200 generated entries, with filter, sort, reset and discard
 * controls. OnEnterScene builds the master list _charaDataList, wires the listeners, sets the
 * starting toggle states and calls RepaintItems(true). RepaintItems copies the master list into
 * _showingDataList, applies the filters and one sort, and passes the result to the selector. It
 * clears the selection only when asked to. Toggle changes keep the current selection, while
 * discard removes the selected entries from the master list and repaints with a reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;
using System.Linq;

namespace CyviRen.Sample16 {
  /// <summary>
  /// サンプル16
  /// </summary>
  public class Sample16Controller : SceneControllerBase {
    [Header("Selector")]
    [SerializeField] private CharaSelectorView _selector;
    [SerializeField] private Text _selectionCountText;

    [Header("Button")]
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _resetSelectionButton;
    [SerializeField] private Button _discardButton;
    
    [Header("Toggle")]
    [SerializeField] private Toggle _showEvenIdToggle;
    [SerializeField] private Toggle _showOneCharIdToggle;
    [SerializeField] private Toggle _sortByPossessIdToggle;
    [SerializeField] private Toggle _sortByCharaIdToggle;

    private List<CharaSelectorData> _charaDataList = null;
    private List<CharaSelectorData> _showingDataList = new List<CharaSelectorData>();

    /// <summary>
    /// シーンに入った際に一度だけ呼び出される処理
    /// </summary>
    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });

      _charaDataList = new List<CharaSelectorData>();
      for (int i = 1; i <= 200; i++) {
        // chara_id cycles through 1 to 5: i=1 gives 1, i=5 gives 5 and i=6 gives 1 again. Every
        // fifth entry therefore gets chara_id 5, which CharaSelectorView treats as unselectable.
        _charaDataList.Add(new CharaSelectorData(i, (i-1) % 5 + 1, $"なまえ{i}"));
      }
      
      _selector.onLongTapItem.AddListener((cell, data) => {
        Debug.Log($"Long Tapped. name:{data.name}");
      });
      // Sets the initial text here, because the change listener below only updates it on later
      // selection changes.
      _selectionCountText.text = $"0/{_selector.maxSelectableCount}";
      _selector.onChangeSelection.AddListener((selectedData) => {
        _selectionCountText.text = $"{selectedData.Count}/{_selector.maxSelectableCount}";
      });
      _resetSelectionButton.onClick.AddListener(() => {
        _selector.SetSelection(null, false);
      });
      _discardButton.onClick.AddListener(() => {
        var selectedData = _selector.selectedDataList;
        // Uses List.Contains as the predicate, so every master entry that appears in the selected
        // list is removed. CharaSelectorData does not override Equals, so the match is by
        // reference.
        _charaDataList.RemoveAll(selectedData.Contains);
        RepaintItems(true);
      });

      // The toggle values are set before any listener is added, so these assignments do not
      // trigger RepaintItems. _sortByCharaIdToggle keeps whatever state it already has.
      _showEvenIdToggle.isOn = false;
      _showOneCharIdToggle.isOn = false;
      _sortByPossessIdToggle.isOn = true;
      _showEvenIdToggle.onValueChanged.AddListener((_) => {
        RepaintItems(false);
      });
      _showOneCharIdToggle.onValueChanged.AddListener((_) => {
        RepaintItems(false);
      });
      _sortByPossessIdToggle.onValueChanged.AddListener((_) => {
        RepaintItems(false);
      });
      _sortByCharaIdToggle.onValueChanged.AddListener((_) => {
        RepaintItems(false);
      });

      RepaintItems(true);
      yield break;
    }

    private void RepaintItems(bool resetSelection) {
      _showingDataList.Clear();
      // Copies the master list, so filtering and sorting never change _charaDataList itself.
      _showingDataList.AddRange(_charaDataList);
      if (_showEvenIdToggle.isOn) {
        // Where plus ToList replaces the field with a new list rather than editing it in place.
        _showingDataList = _showingDataList.Where(data => data.possess_id % 2 == 0).ToList();
      }
      if (_showOneCharIdToggle.isOn) {
        // The two filters combine. With both on, only even possess_id values with chara_id 4
        // remain, which are 4, 14, 24 and so on.
        _showingDataList = _showingDataList.Where(data => data.chara_id == 4).ToList();
      }
      if (_sortByPossessIdToggle.isOn) {
        // Possess sort comes first: when both sort toggles are on, the chara_id sort in the else
        // branch is skipped.
        _showingDataList.Sort((a, b) => a.possess_id - b.possess_id);
      }
      else if (_sortByCharaIdToggle.isOn) {
        // Sorts by chara_id, then by possess_id within the same chara_id. For example, (possess 6,
        // chara 1), (1, 1) and (2, 2) are ordered as possess 1, 6, 2.
        _showingDataList.Sort((a, b) => {
          if(a.chara_id != b.chara_id) {
            return a.chara_id - b.chara_id;
          }
          return a.possess_id - b.possess_id;
        });
      }

      if (resetSelection) {
        _selector.SetItemListWithSelection(_showingDataList, null, false);
      } else {
        _selector.SetItemList(_showingDataList);
      }
    }
  }
}
