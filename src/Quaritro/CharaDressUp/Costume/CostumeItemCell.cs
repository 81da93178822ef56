/*
 * Renders one costume entry in a costume list and handles taps on it. DrawData first resets every
 * child Image and RawImage to white. It then sets the frame, the name colour and the home marker
 * from set_home, and dims the whole cell when the costume is not acquired. A tap does nothing on
 * the current home costume. On an unacquired costume it shows the not-acquired alert. Otherwise it
 * starts the controller coroutine that sets the costume as home and refreshes the view.
 */
using System.Collections.Generic;
using Quaritro.CharaDressUp;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RALDATOR.ResourceLoader;

namespace Quaritro.CharaDressUp.Costume {
  public class CostumeItemCell : RALDATOR.UI.ItemListerCell<CostumeItemCell.CostumeDto> {
    /// <summary>
    /// Master costume row plus the per-user flags that drawing and tapping depend on.
    /// </summary>
    public class CostumeDto : MCostume {
      public bool read_flag { get; set; }
      public bool set_home { get; set; }
      public bool isAcquired { get; set; }
    }
    
    // 画像系
    [SerializeField] RawImage _thumRawImage;
    [SerializeField] Text _nameText;
    [SerializeField] GameObject _homeSettingGO;
    [SerializeField] GameObject _lockIconGO;
    [SerializeField] Sprite _frameSelected;
    [SerializeField] Sprite _frameDefaut;
    
    readonly Color _textColorDefault = SiteConfig.TextMainColor;
    readonly Color _textColorSelected = Color.white;

    // 更新
    /// <summary>
    /// 表示中のセルの内容を更新。
    /// </summary>
    protected override System.Collections.IEnumerator DrawData(CostumeDto data)
    {
      // サムネイル読み込み
      TextureLoader.Default.LoadOrDownload(
        string.Format("costume/thumb/costume_thumb_{0}.png", data.m_costume_id), _thumRawImage, null);
      // 衣装名を取得
      _nameText.text = data.description;
      
      // 色を白色に戻す
      foreach(var image in gameObject.GetComponentsInChildren<Image>()) {
        image.color = Color.white;
      }
      foreach(var image in gameObject.GetComponentsInChildren<RawImage>()) {
        image.color = Color.white;
      }
      
      // 表示
      Image frame = gameObject.GetComponent<Image>();
      frame.sprite = data.set_home ? _frameSelected : _frameDefaut;
      _nameText.color = data.set_home ? _textColorSelected : _textColorDefault;
      _homeSettingGO.SetActive(data.set_home);

      // 取得していない?
      if (!data.isAcquired) {
        // グレーアウト
        var images = gameObject.GetComponentsInChildren<Graphic>();
        foreach(var mono in images) {
          // Halves RGB, so white (1,1,1) becomes (0.5,0.5,0.5). The three-argument constructor
          // also sets alpha to 1 on every Graphic, including Text.
          mono.color = new Color(mono.color.r * 0.5f, mono.color.g * 0.5f, mono.color.b * 0.5f);
        }
        _lockIconGO.GetComponent<Image>().color = Color.white; // これだけグレーアウトしない
      }
      // 取得していない
      _lockIconGO.SetActive(!data.isAcquired);
      
      // クリック時処理を登録
      Button button = gameObject.GetComponent<Button>();
      
      // 一旦削除
      button.onClick.RemoveAllListeners();
      
      // 登録
      button.onClick.AddListener(OnClickButton);
      
      yield break;
    }

    /// <summary>
    /// ボタンのクリックイベント
    /// </summary>
    void OnClickButton() {
      // ホームに設定済み
      if (_currentData.set_home){return;}

      // 取得済みではない
      if (!_currentData.isAcquired) {
        // An unacquired costume whose source card has no name gets no alert at all.
        if (_currentData.SourceCardData.card_name == null){return;} // カード状態なし.
        CharaDressUpController.ShowNoAcquireAlert(_currentData.SourceCardData);
        return;
      }

      // ホームに設定。エラー時コールバック、更新などを含めて
      StartCoroutine(CharaDressUpController.Main.SetHomeAndRefresh(_currentData.m_costume_id));
    }
  }
}
