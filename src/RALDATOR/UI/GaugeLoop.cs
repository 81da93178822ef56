/*
 * Shows a value beyond 0–1 on a single IGauge by keeping whole laps in _currentFloorValue and the
 * part within the lap in the gauge. A change spanning several laps is animated one lap at a time.
 * ProgressGauge fills or empties the gauge, and the onCompleteAnimation listener added by the
 * gauge property either finishes at the target or raises onLoopGauge and starts the next lap,
 * after _nextLoopStartInterval seconds if set. SetValue, SetValueImmediate and Init all reset
 * _animating and _nextLoopTimer, which cancels a pending lap. Init sets the bounds used for
 * clamping.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UI {

  /// <summary>
  /// ループ実行可能なゲージ.
  /// </summary>
  [RequireComponent(typeof(IGauge))]
	public class GaugeLoop : MonoBehaviour
  {
    [SerializeField]
    private bool _autoLoop = true;

    [SerializeField]
    private bool _fillGaugeOnMaxValue = true;

    [SerializeField]
    private float _nextLoopStartInterval;

    [SerializeField]
    protected UnityEventFloat _onChangeValue = new UnityEventFloat();
    public UnityEvent<float> onChangeValue { get { return _onChangeValue; } }

    [SerializeField]
    private UnityEventInt _onLoopGauge;
    public UnityEventInt onLoopGauge { get { return _onLoopGauge; } }

    [SerializeField]
    private UnityEvent _onCompleteAnimation;
    public UnityEvent onCompleteAnimation { get { return _onCompleteAnimation; } }

    private IGauge _gauge;

    /// <summary>
    /// Whole laps already passed. currentValue adds the gauge's 0–1 value, so 3 and 0.25 give 3.25.
    /// </summary>
    private int _currentFloorValue;
    private float _fromValue;
    private float _toValue;
    private bool _animating;
    private System.IDisposable _nextLoopTimer;

    public IGauge gauge
    {
      get
      {
        // Listeners are added once, on the first access that finds the component.
        if (_gauge != null)
        {
          return _gauge;
        }

        _gauge = GetComponent<IGauge>();

        // ゲージの値が更新されたらValue値を更新.
        _gauge.onChangeValue.AddListener(value => {
          // Forwards the gauge value as floor plus fraction, so 0.5 on floor 2 is raised as 2.5.
          _onChangeValue.Invoke(_currentFloorValue + value);
        });

        // アニメーション終了したら次のアニメーションを探す or LoopGaugeイベント.
        gauge.onCompleteAnimation.AddListener(() => {
          // If the target has been reached, the animation finishes here. Otherwise the lap ended
          // short of the target and the next one starts.
          if (_toValue == currentValue) {
            _animating = false;
            if (_gauge.currentValue == 1) {
              // A full gauge at the target moves to the next floor and shows 0, so 3.0 becomes
              // floor 3 with an empty gauge. The exception is a target equal to _maxValue with
              // _fillGaugeOnMaxValue set, which stays full on floor _maxValue − 1.
              bool requireLoop = currentValue != _maxValue || !_fillGaugeOnMaxValue;
              if (requireLoop) {
                _currentFloorValue++;
                _gauge.SetValueImmediate(0);
              }
              _onLoopGauge.Invoke(Mathf.RoundToInt(currentValue));
            }
            _onCompleteAnimation.Invoke();
          } else {
            // Raised with the whole value at the lap boundary just reached, for example 2 after
            // filling floor 1.
            _onLoopGauge.Invoke(Mathf.RoundToInt(currentValue));
            if (_autoLoop) {
              _animating = true;
              if (_nextLoopStartInterval > 0) {
                // SetValue, SetValueImmediate and Init dispose the timer, so a lap they drop does
                // not start after the wait.
                _nextLoopTimer = Observable.Timer(System.TimeSpan.FromSeconds(_nextLoopStartInterval))
                  .Where(_ => _animating)
                  .Subscribe(_ =>
                {
                  ProgressGauge(true);
                }).AddTo(this);
              } else {
                ProgressGauge(true);
              }
            } else {
              // With _autoLoop off, the gauge rests at the lap boundary until ResumeLoop.
              _animating = false;
            }
          }
        });

        return _gauge;
      }
    }

    /// <summary>
    /// 現在登録されている値を取得.
    /// </summary>
    public float currentValue
    {
      get { return _currentFloorValue + _gauge.currentValue; }
    }

    /// <summary>
    /// 指定された旧値.
    /// </summary>
    public float fromValue
    {
      get { return _fromValue; }
    }

    /// <summary>
    /// 指定された新値.
    /// </summary>
    public float toValue
    {
      get { return _toValue; }
    }

    /// <summary>
    /// 最小値.
    /// </summary>
    private int _minValue = int.MinValue;

    /// <summary>
    /// 最大値.
    /// </summary>
    private int _maxValue = int.MaxValue;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="initialValue">初期値</param>
    /// <param name="minValue">最小値</param>
    /// <param name="maxValue">最大値</param>
    public void Init(float initialValue, int minValue, int maxValue) {
      _animating = false;
      _nextLoopTimer?.Dispose();
      _minValue = minValue;
      _maxValue = maxValue;
      initialValue = Mathf.Clamp(initialValue, minValue, maxValue);
      _fromValue = initialValue;
      // A value equal to the maximum shows as a full gauge on floor max − 1, not as an empty gauge
      // on floor max. For example, max 5 and value 5 give floor 4.
      _currentFloorValue = initialValue == maxValue ? _maxValue - 1 : Mathf.FloorToInt(initialValue);
      _toValue = initialValue;
      SetGaugeValue(initialValue, true);
    }

    /// <summary>
    /// ゲージ値を変更.
    /// </summary>
    public void SetValue(float value) {
      _animating = false;
      _nextLoopTimer?.Dispose();
      // The new animation takes its start and floor from the previous target rather than from the
      // value on screen.
      _fromValue = _toValue;
      _currentFloorValue = _toValue == _maxValue ? _maxValue - 1 : Mathf.FloorToInt(_toValue);
      _toValue = Mathf.Clamp(value, _minValue, _maxValue);
      if (_toValue != _fromValue) {
        // Tracing 1.5 to 3.25: floor 1 and 3.25 − 1 ≥ 1 fill the gauge. Each completion raises
        // onLoopGauge (2, then 3), empties the gauge and moves up a floor, until floor 3, where
        // the remaining 0.25 is animated directly.
        ProgressGauge(false);
      }
    }

    /// <summary>
    /// 動きの終了を待てるゲージ値変更.
    /// </summary>
    public IEnumerator SetValueAndWait(float value) {
      SetValue(value);
      yield return new WaitWhile(() => _animating);
    }

    /// <summary>
    /// ゲージ値変更(Immediate版 ).
    /// </summary>
    public void SetValueImmediate(float value) {
      _animating = false;
      _nextLoopTimer?.Dispose();
      _toValue = Mathf.Clamp(value, _minValue, _maxValue);
      _fromValue = _toValue;
      _currentFloorValue = _toValue == _maxValue ? _maxValue - 1 : Mathf.FloorToInt(_toValue);
      SetGaugeValue(_toValue, true);
    }

    /// <summary>
    /// ゲージ値が最後(falseの場合)まで達していた場合にアニメーションを再開する.
    /// </summary>
    public void ResumeLoop() {
      // Only a lap left pending is continued, so a call while one is running does nothing.
      if (_animating) {
        return;
      }
      ProgressGauge(true);
    }

    /// <summary>
    /// アニメーションの再開を待てるResumeLoop.
    /// </summary>
    public IEnumerator ResumeLoopAndWait() {
      if (_animating) {
        yield break;
      }
      ProgressGauge(true);
      yield return new WaitUntil(() => _animating);
    }

    /// <summary>
    /// アニメーションが必要な状態.
    /// </summary>
    public bool IsLoopRequired() {
      // True while the shown value differs from the target, for example after a lap stopped
      // because _autoLoop is off.
      return _toValue != currentValue;
    }

    /// <summary>
    /// ゲージの値を設定する.
    /// </summary>
    private void SetGaugeValue(float value, bool immediate) {
      // The maximum maps to a full gauge, and other values go through MathEx.UnsignedMod(value,
      // 1).
      var gaugeValue = value != _maxValue ? MathEx.UnsignedMod(value, 1) : 1;
      if (immediate) {
        gauge.SetValueImmediate(gaugeValue);
      } else {
        gauge.SetValue(gaugeValue);
      }
    }

    /// <summary>
    /// ゲージ表示を進める.
    /// </summary>
    private void ProgressGauge(bool looping) {
      _animating = true;
      var increasing = _fromValue < _toValue;
      // Starting a new lap first wraps the gauge: to empty and one floor up when increasing, or to
      // full and one floor down when decreasing.
      if (looping) {
        if (increasing) {
          _gauge.SetValueImmediate(0);
          _currentFloorValue++;
        } else {
          _gauge.SetValueImmediate(1);
          _currentFloorValue--;
        }
      }
      // A target at least one lap above the floor fills this lap, and a target below the floor
      // empties it. Otherwise the target lies within this lap and is animated to directly.
      if (_toValue - _currentFloorValue >= 1) {
        _gauge.SetValue(1);
        return;
      }
      if (_currentFloorValue - _toValue > 0) {
        _gauge.SetValue(0);
        return;
      }
      SetGaugeValue(_toValue, false);
    }
  }
}
