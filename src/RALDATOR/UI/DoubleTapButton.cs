/*
 * Extends Button so that a second press within _doubleTapInterval seconds raises onDoubleTap. A
 * single press raises onClick only after that interval has passed with the pointer released.
 * OnPointerDown records or compares the press time, OnPointerClick clears the pressing flag, and
 * Update fires the delayed click. All three share _firstPointerDownTime, where 0 means no press is
 * pending.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RALDATOR.UI
{
  /// <summary>
  /// ダブルタップクリックボタン.
  /// </summary>
  public class DoubleTapButton : Button
  {
    [SerializeField]
    private float _doubleTapInterval = 0.3f;

    [SerializeField]
    private UnityEvent _onDoubleTap = new UnityEvent();
    public UnityEvent onDoubleTap { get { return _onDoubleTap; } }

    private float _firstPointerDownTime;
    private bool _isPressing;

    private void Update()
    {
      if (!IsActiveAndInteractable()) {
        _firstPointerDownTime = 0;
        return;
      }
      // 一度押されてDouble判定時間を超えた場合は一度押されたClick.
      if (_firstPointerDownTime > 0 && !_isPressing && Time.realtimeSinceStartup - _firstPointerDownTime > _doubleTapInterval) {
        _firstPointerDownTime = 0;
        onClick.Invoke();
      }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);

      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }
      // Presses made while two or more touches are down are ignored, so pinches do not count as
      // taps.
      if (TouchOrMouseInput.IsTouchSupported && Input.touchCount >= 2) {
        return;
      }
      if (!IsActiveAndInteractable()) {
        return;
      }
      _isPressing = true;

      // 一つ目の押下.
      if (_firstPointerDownTime == 0) {
        _firstPointerDownTime = Time.realtimeSinceStartup;
        return;
      }
      // 二つ目以降の押下.
      var currentTime = Time.realtimeSinceStartup;
      // With an interval of 0.3, a first press at 10.0 and a second at 10.2 differ by 0.2, which
      // is a double tap. Clearing the time stops Update from also raising onClick. A second press
      // at 10.5 instead restarts timing from that press.
      if (currentTime - _firstPointerDownTime < _doubleTapInterval) {
        _firstPointerDownTime = 0;
        _onDoubleTap.Invoke();
      } else {
        _firstPointerDownTime = Time.realtimeSinceStartup;
      }
    }

    /// <summary>
    /// base.OnPointerClick is not called, so Button's own click handling does not run here and
    /// onClick is raised from Update.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }
      if (!IsActiveAndInteractable()) {
        return;
      }
      _isPressing = false;
    }

    private bool IsActiveAndInteractable()
    {
      return this.IsActive() && this.IsInteractable();
    }
  }
}
