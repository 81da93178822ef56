/*
 * Carousel that, after each base scroll, tweens the current item to _expandScale and every other
 * item back to 1. The current item is also moved to the end of its sibling list so it draws on
 * top. An immediate scroll uses a duration of 0 instead of _expandDuration.
 */
using RALDATOR.UI;
using UnityEngine;
using DG.Tweening;

namespace CyviRen.Sample19 {
  /// <summary>
  /// 拡大機能付きのカルーセル
  /// </summary>
  public class ExpandCarousel : Carousel {
    [Header("Expand Setting")]
    [SerializeField] private float _expandScale = 1.25f;
    [SerializeField] private float _expandDuration = 0.3f;
    
    protected override void ExecScrollTo(bool immediate) {
      base.ExecScrollTo(immediate);
      var dur = immediate ? 0f : _expandDuration;
      for (int i = 0; i < _items.Count; i++) {
        if (i == currentIndex) {
          _items[i].transform.DOScale(_expandScale, dur).SetEase(Ease.OutQuad);
          // Moving the item to last sibling makes the enlarged item render over its neighbours.
          _items[i].SetAsLastSibling();
        } else {
          _items[i].transform.DOScale(1f, dur).SetEase(Ease.OutQuad);
        }
      }
    }
  }
}
