/*
 * Shows three carousel banner views that are fed the same banner list. The controller builds
 * _bannerCount banners, with image_id cycling through 1 to 5 and an action string "Action" plus
 * the index. Each ScrollBannerCell reports clicks through a callback that ScrollBannerView assigns
 * when the cell is created. That callback logs the banner's action_type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyviRen;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample18 {
  /// <summary>
  /// サンプル18
  /// </summary>
  public class Sample18Controller : SceneControllerBase {
    [SerializeField] private Button _backButton;
    [SerializeField] private ScrollBannerView _scrollBanner1;
    [SerializeField] private ScrollBannerView _scrollBanner2;
    [SerializeField] private ScrollBannerView _scrollBanner3;
    [SerializeField] private int _bannerCount = 5;

    public override IEnumerator OnEnterScene() {
      _backButton.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.SampleTop);
      });

      var bannerList = new List<ScrollBannerData>();
      for (int i = 1; i <= _bannerCount; i++) {
        // image_id wraps every five banners: a count of 7 gives image ids 1, 2, 3, 4, 5, 1, 2 with
        // actions Action1 to Action7.
        bannerList.Add(new ScrollBannerData((i-1) % 5 + 1, $"Action{i}"));
      }
      _scrollBanner1.SetItemList(bannerList);
      _scrollBanner2.SetItemList(bannerList);
      _scrollBanner3.SetItemList(bannerList);
      yield break;
    }
  }
  
  /// <summary>
  /// スクロールバナーセル
  /// </summary>
  public class ScrollBannerCell : ItemListerCell<ScrollBannerData> {
    [SerializeField] private Button _button;
    [SerializeField] private RawImage _bannerImage;
    [SerializeField] private Texture[] _bannerTextures;

    private System.Action<ScrollBannerData> _onSelected;
    /// <summary>
    /// The callback can only be set, not read; it is assigned by ScrollBannerView.OnCreateCell.
    /// </summary>
    public System.Action<ScrollBannerData> onSelected {
      set => _onSelected = value;
    }

    private void Awake() {
      _button.onClick.AddListener(() => {
        // Passes the data the cell currently shows. If no callback has been set yet, the
        // null-conditional call makes the click do nothing.
        _onSelected?.Invoke(currentData);
      });
    }

    protected override IEnumerator DrawData(ScrollBannerData data) {
      // image_id is 1-based: image_id 1 uses _bannerTextures[0].
      _bannerImage.texture = _bannerTextures[data.image_id - 1];
      yield break;
    }
  }

  /// <summary>
  /// スクロールバナーのデータ
  /// </summary>
  public class ScrollBannerData {
    public int image_id;
    public string action_type;

    public ScrollBannerData(int image_id, string action_type) {
      this.image_id = image_id;
      this.action_type = action_type;
    }
  }

  /// <summary>
  /// スクロールバナーの親
  /// </summary>
  public class ScrollBannerView : CarouselItemLister<ScrollBannerCell, ScrollBannerData> {
    protected override void OnCreateCell(ScrollBannerCell cell) {
      cell.onSelected = data => {
        // A click that passes null data is not logged.
        if (data != null) {
          Debug.Log($"Banner clicked. Action : {data.action_type}");
        }
      };
    }
  }
}
