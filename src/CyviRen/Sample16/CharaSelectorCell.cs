/*
 * Character cell for the selector. It forwards the long-tap button's click and long tap to the
 * base cell's onClick and onLongTap events. DrawData shows the name and a texture chosen by
 * chara_id. DrawSelection shows the selected mark and the order number, and for unselectable
 * entries it shows a mask and turns off the button animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace CyviRen.Sample16 {
  /// <summary>
  /// キャラ選択のセル
  /// </summary>
  public class CharaSelectorCell : ItemSelectorCell<CharaSelectorData> {
    [SerializeField] private LongTapButton _longTapButton;
    [SerializeField] private RawImage _charaImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Image _selectedMark;
    [SerializeField] private Image _unselectableMask;
    [SerializeField] private Text _selectedCountText;
    [SerializeField] private CommonButtonAction _buttonAction;
    [SerializeField] private Texture[] _charaTextures;
    
    private void Awake() {
      _longTapButton.onClick.AddListener(() => {
        onClick.Invoke();
      });
      _longTapButton.onLongTap.AddListener(() => {
        onLongTap.Invoke();
      });
    }

    protected override IEnumerator DrawData(CharaSelectorData data) {
      _nameText.text = data.name;
      // chara_id is 1-based: chara_id 1 uses _charaTextures[0] and chara_id 5 uses index 4. An id
      // outside 1 to the array length throws an index error.
      _charaImage.texture = _charaTextures[data.chara_id - 1];
      yield break;
    }

    public override void DrawSelection(bool selected, bool selectable, int selectionIndex, bool changeSelectionFlag) {
      _selectedMark.gameObject.SetActive(selected);
      // selectionIndex is shown plus 1, so the first selected item shows "1".
      _selectedCountText.text = (selectionIndex + 1).ToString();
      // The mask and the animation flag are both driven by selectable, so they always agree.
      _unselectableMask.gameObject.SetActive(!selectable);
      _buttonAction.animationEnabled = selectable;
    }
  }
}
