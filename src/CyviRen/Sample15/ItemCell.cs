using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace CyviRen.Sample15 {
  /// <summary>
  /// アイテムセル
  /// </summary>
  public class ItemCell : ItemSelectorCell<ItemData> {
    [SerializeField] private Button _button;
    [SerializeField] private Text _nameText;
    [SerializeField] private GameObject _selectedMark;
    
    /// <summary>
    /// The cell's Button is forwarded to the base onClick, so the selector sees the tap.
    /// </summary>
    private void Awake() {
      _button.onClick.AddListener(() => {
        onClick.Invoke();
      });
    }

    protected override IEnumerator DrawData(ItemData data) {
      _nameText.text = data.name;
      yield break;
    }

    /// <summary>
    /// Only the selected state is drawn. selectable and selectionIndex are ignored here.
    /// </summary>
    public override void DrawSelection(bool selected, bool selectable, int selectionIndex, bool changeSelectionFlag) {
      _selectedMark.gameObject.SetActive(selected);
    }
  }
}
