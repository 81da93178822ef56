/*
 * Lets the user pan a RectTransform with one finger or the mouse and zoom it with a two-finger
 * pinch, kept inside a viewport. Update reads the TouchOrMouseInput phase each frame. A release
 * starts optional DOTween moves back to the pose captured in Awake. One pointer drags relative to
 * where it went down. Two touches scale by the ratio of finger spacing and shift the target to
 * follow the pinch midpoint. ValidatePosition then clamps the result, and the running tweens are
 * tracked so that a release, Reset or disabling interaction can kill them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace RALDATOR.UI {

  /// <summary>
  /// ドラッグ, ピンチコンテンツ.
  /// </summary>
  public class DragAndPinchContent : MonoBehaviour
  {
    private const float PINCH_DISTANCE_MIN = 0.001f;

    [SerializeField]
    private bool _interactable = true;
    public bool interactable
    {
      get { return _interactable; }
      set
      {
        _interactable = value;
        // Killing without completing leaves the target at whatever position and scale the reset
        // tween had reached.
        if (!value) {
          if (_playingTweens.Count > 0) {
            foreach (var tween in _playingTweens) {
              tween.Kill(false);
            }
            _playingTweens.Clear();
          }
        } else {
          // The pinch base is derived from the shown scale, so the next pinch continues from it.
          // For example, a localScale.x of 3 with an initial 1.5 gives 2.
          _currentPinchScale = _target.transform.localScale.x / _initScale.x;
        }
      }
    }

    /// <summary>
    /// カメラ.
    /// </summary>
    [SerializeField]
    private Camera _camera;

    /// <summary>
    /// 描画領域.
    /// </summary>
    [SerializeField]
    private RectTransform _viewPort;

    /// <summary>
    /// ターゲット.
    /// </summary>
    [SerializeField]
    private RectTransform _target;

    /// <summary>
    /// ドラッグ感度.
    /// </summary>
    [SerializeField, Range(0.1f, 10f)]
    private float _dragSensitivity = 1f;

    /// <summary>
    /// 最小スケール値.
    /// </summary>
    [SerializeField]
    private float _minScale = 1f;

    /// <summary>
    /// 最大スケール値.
    /// </summary>
    [SerializeField]
    private float _maxScale = 4f;

    /// <summary>
    /// ドラッグ終了したら初期位置に戻す.
    /// </summary>
    [SerializeField]
    private bool _resetPositionOnRelease;

    /// <summary>
    /// 初期位置に戻す時間.
    /// </summary>
    [SerializeField]
    private float _resetPositionDuration = 0.3f;

    /// <summary>
    /// 初期位置に戻すEase.
    /// </summary>
    [SerializeField]
    private Ease _resetPositionEase = Ease.OutCubic;

    /// <summary>
    /// ドラッグ終了したら初期ズームに戻す.
    /// </summary>
    [SerializeField]
    private bool _resetScaleOnRelease;

    /// <summary>
    /// 初期ズームに戻す時間.
    /// </summary>
    [SerializeField]
    private float _resetScaleDuration = 0.3f;

    /// <summary>
    /// 初期ズームに戻すEase.
    /// </summary>
    [SerializeField]
    private Ease _resetScaleEase = Ease.OutCubic;

    /// <summary>
    /// ドラッグ指に追従した際の座標.
    /// </summary>
    private Vector3 _startTouchPos;

    /// <summary>
    /// ドラッグを開始した際の座標.
    /// </summary>
    private Vector3 _startTargetPos;

    /// <summary>
    /// Target初期化時の座標.
    /// </summary>
    private Vector3 _initPosition;

    /// <summary>
    /// Target初期化時のスケール.
    /// </summary>
    private Vector3 _initScale;

    /// <summary>
    /// ピンチを開始した際の座標.
    /// </summary>
    private Vector3 _startPinchPosition;

    /// <summary>
    /// ピンチを開始した際のスケール.
    /// </summary>
    private float _startPinchScale;

    /// <summary>
    /// カレントピンチスケール.
    /// </summary>
    private float _currentPinchScale;

    /// <summary>
    /// ピンチ操作開始時の2点タッチ間の距離.
    /// </summary>
    private float _startPinchDistance;

    /// <summary>
    /// ピンチ操作開始時の2点の中点.
    /// </summary>
    private Vector3 _startPinchPivot;

    /// <summary>
    /// 前回フレームがピンチ操作だったか.
    /// </summary>
    private bool _wasPinchMode;

    /// <summary>
    /// Holds at most the position and scale tweens of the latest release, because the list is
    /// cleared before new ones are added.
    /// </summary>
    private List<Tweener> _playingTweens = new List<Tweener>();

    /// <summary>
    /// The scale applied in the previous pinch frame, so each frame's pivot correction uses only
    /// the change since then.
    /// </summary>
    private float _lastClampedScale = 1;

    private void Awake() {
      // The pose recorded here is where both reset tweens and Reset return, and _initScale is the
      // base that the pinch scale multiplies.
      _initPosition = _target.transform.localPosition;
      _initScale = _target.transform.localScale;
      _currentPinchScale = 1f;
    }

    public void Reset() {
      if (_playingTweens.Count > 0) {
        foreach (var tween in _playingTweens) {
          tween.Kill(false);
        }
        _playingTweens.Clear();
      }
      _currentPinchScale = 1f;
      _target.localScale = _initScale;
      _target.localPosition = _initPosition;
    }

    /// <summary>
    /// 位置の制限を行う.
    /// 
    /// 指定範囲を超えて動かせないようにする.
    /// </summary>
    private void ValidatePosition() {
      // スクリーンサイズ.
      var viewPortWidth = _viewPort.rect.width;
      var viewPortHeight = _viewPort.rect.height;
      // リソースサイズ（スケール適用後）.
      var targetWidth = _target.rect.width * _target.transform.localScale.x;
      var targetHeight = _target.rect.height * _target.transform.localScale.y;

      // 横位置制限. ※アンカーが中央であることが前提のため注意.
      var targetWidthHalf = (targetWidth - viewPortWidth) * 0.5f;
      // Each axis is clamped to ±|target size − viewport size| / 2. A viewport 800 wide and a
      // target 400 wide at scale 3 (1200) allow ±200. A 400-wide target at scale 1 also gets ±200,
      // which keeps it inside the viewport.
      var posX = Mathf.Clamp(_target.anchoredPosition.x, -(Mathf.Abs(targetWidthHalf)), Mathf.Abs(targetWidthHalf));
      // 縦位置制限
      var targetHeightHalf = (targetHeight - viewPortHeight) * 0.5f;
      var posY = Mathf.Clamp(_target.anchoredPosition.y, -(Mathf.Abs(targetHeightHalf)), Mathf.Abs(targetHeightHalf));

      _target.anchoredPosition = new Vector2(posX, posY);
    }

    void Update() {
      if (!_interactable) {
        return;
      }

      var phase = TouchOrMouseInput.GetPhase();
      // マウス／タッチが離された.
      if (phase == TouchOrMousePhase.Ended || phase == TouchOrMousePhase.Canceled) {
        if (_playingTweens.Count > 0) {
          foreach (var tween in _playingTweens) {
            tween.Kill(false);
          }
          _playingTweens.Clear();
        }
        // A target already at its initial pose gets no tween.
        if (_resetPositionOnRelease && _target.localPosition != _initPosition) {
          _playingTweens.Add(
            _target.DOLocalMove(_initPosition, _resetPositionDuration).SetEase(_resetPositionEase));
        }
        if (_resetScaleOnRelease && _target.localScale != _initScale) {
          _currentPinchScale = 1f;
          _playingTweens.Add(
            _target.DOScale(_initScale, _resetScaleDuration).SetEase(_resetScaleEase));
        }
      }
      // マウス／一本指タッチ.
      else if (TouchOrMouseInput.IsTouchSupported && Input.touchCount == 1 || !TouchOrMouseInput.IsTouchSupported && phase != TouchOrMousePhase.None) {
        // After a pinch, the remaining finger has no Began phase, so the drag anchors are captured
        // again here to stop the target jumping back to the old drag start.
        if (phase == TouchOrMousePhase.Began || _wasPinchMode) {
          _startTouchPos = _camera.ScreenToWorldPoint(TouchOrMouseInput.GetTouchPosition().Value);
          _startTargetPos = _target.transform.position;
        } else if (phase == TouchOrMousePhase.Moved || phase == TouchOrMousePhase.Stationary) {
          var posEnd = _camera.ScreenToWorldPoint(TouchOrMouseInput.GetTouchPosition().Value);
          // The new position is the start position plus the finger's world-space travel times
          // _dragSensitivity. A 0.5 move at sensitivity 2 moves the target 1.0.
          var targetPosX = _startTargetPos.x + _dragSensitivity * (posEnd.x - _startTouchPos.x);
          var targetPosY = _startTargetPos.y + _dragSensitivity * (posEnd.y - _startTouchPos.y);
          _target.transform.position = new Vector3(targetPosX, targetPosY, _startTargetPos.z);
        }
        _wasPinchMode = false;
      }
      // 二本指タッチ.
      else if (TouchOrMouseInput.IsTouchSupported && Input.touchCount == 2) {
        var touch1 = Input.GetTouch(0);
        var touch2 = Input.GetTouch(1);

        if (touch2.phase == TouchPhase.Began) {
          // 指の状態が"1"から"2"になったら.
          _startPinchPosition = _target.transform.position;
          // The floor on the spacing keeps the later division by _startPinchDistance from dividing
          // by zero when both touches begin at one point.
          _startPinchDistance = Mathf.Max(Vector2.Distance(touch1.position, touch2.position), PINCH_DISTANCE_MIN);
          // A pinch that begins while the scale is outside the limits starts from the nearest
          // limit.
          _startPinchScale = Mathf.Clamp(_currentPinchScale, _minScale, _maxScale);
          _lastClampedScale = _startPinchScale;
          var pivot = Vector2.Lerp(touch1.position, touch2.position, 0.5f);
          _startPinchPivot = _camera.ScreenToWorldPoint(pivot) - _startPinchPosition;
        } else if (touch1.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Stationary) {
          // 二本指タッチで指が動いた時
          if (touch2.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Stationary) {
            // カレントDistanceと初期ディスタンスの比でスケールを拡縮する.
            var distance = Vector2.Distance(touch1.position, touch2.position);
            // A start scale of 1 with start spacing 200 and current spacing 400 gives 2, which is
            // then clamped to _minScale.._maxScale.
            _currentPinchScale = _startPinchScale * distance / _startPinchDistance;
            // スケール値制限.
            var clampedPinchScale = Mathf.Clamp(_currentPinchScale, _minScale, _maxScale);
            _target.localScale = new Vector3(_initScale.x * clampedPinchScale, _initScale.y * clampedPinchScale, _initScale.z);

            // スケール拡大による余波値算出.
            var diffScale = clampedPinchScale - _lastClampedScale;

            // ズームした時の中心位置へ向かうため、開始位置の距離をスケール値で割った値.
            var gap = -_startPinchPivot / _startPinchScale;
            // スケールの差分分補正をかける.
            gap *= diffScale;
            gap.z = 0;
            // Moving by −pivot × change / start scale keeps the point under the pinch midpoint
            // near the fingers as the target grows. A pivot offset of (1, 0), a start scale of 1
            // and a change of 0.5 shift the target by (−0.5, 0). At a clamp limit the change is 0,
            // so nothing shifts.
            _target.transform.position += gap;

            _lastClampedScale = clampedPinchScale;
          }
        }

        _wasPinchMode = true;
      }

      // Runs after every branch of an interactable frame, so drags and pinches cannot leave the
      // target past its limits.
      ValidatePosition();
    }
  }
}
