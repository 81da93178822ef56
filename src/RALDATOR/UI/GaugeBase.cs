/*
 * Animates a 0–1 gauge value over time and draws it through up to three components of type T: the
 * current gauge, plus optional up and down gauges that preview an increase or keep the old value
 * visible during a decrease. SetValue clamps the value, sets the from/to pair, pre-draws the
 * gauges and starts the timer. Update then advances elapsed time, applies _gaugeMoveCurve and
 * raises onChangeValue. At the end it snaps through SetValueImmediate and raises
 * onCompleteAnimation. SetValueImmediate doubles as the reset that cancels any animation, and
 * subclasses only turn a value into visuals in UpdateGauge.
 */
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	/// <summary>
	/// ゲージの基底クラス.
	/// </summary>
	[ExecuteInEditMode]				// Editor内でのPreviewを可能に.
	public abstract class GaugeBase<T> : MonoBehaviourWithInit, IGauge where T : Component
	{
		/// <summary>
		/// Applied without animation by Init.
		/// </summary>
		[SerializeField, Range(0, 1f)]
		private float _initialValue;

		[SerializeField]
		protected bool _fixedAnimationTimeFlag = true;

		public bool fixedAnimationTimeFlag {
			get { return _fixedAnimationTimeFlag; }
			set { _fixedAnimationTimeFlag = value; }
		}

		[SerializeField]
		protected float _gaugeAnimationTime = 0.3f;

		public float gaugeAnimationTime {
			get { return _gaugeAnimationTime; }
			set { _gaugeAnimationTime = value; }
		}

		[SerializeField]
		protected AnimationCurve _gaugeMoveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		public AnimationCurve gaugeMoveCurve
		{
			get { return _gaugeMoveCurve; }
			set { _gaugeMoveCurve = value; }
		}

		[SerializeField]
		[Tooltip("ゲージ値変更時")]
		protected UnityEventFloat _onChangeValue = new UnityEventFloat();

		public UnityEventFloat onChangeValue {
			get { return _onChangeValue; }
		}

		[SerializeField]
		[Tooltip("アニメーション終了時")]
		protected UnityEvent _onCompleteAnimation = new UnityEvent();

		public UnityEvent onCompleteAnimation
		{
			get { return _onCompleteAnimation; }
		}

		// 現在のレイアウト.
		[SerializeField]
		protected T _currentGauge;

		// 増加表示オブジェクト.
		[SerializeField]
		protected T _upGauge;

		// 減少表示オブジェクト.
		[SerializeField]
		protected T _downGauge;

		// 現在のゲージ値.
		protected float _currentValue;

		public float currentValue {
			get { return _currentValue; }
		}

		// 指定された旧ゲージ値.
		protected float _fromValue;

		public float fromValue {
			get { return _fromValue; }
		}

		// 指定された新ゲージ値.
		protected float _toValue;

		public float toValue {
			get { return _toValue; }
		}

		// 経過時間.
		protected float _elapsedTime;

		// ゲージ変化にかかる時間.
		protected float _totalAnimationTime;

		/// <summary>
		/// 初期化.
		/// 
		/// 基底クラスではゲージのアニメーションを初期化するのため必要に応じてオーバーライドして下さい.
		/// 初期化時はなるべくスーパークラスのInit()をコールして下さい.
		/// </summary>
		protected override void Init() {
			SetValueImmediate(_initialValue);
		}

		/// <summary>
		/// ゲージ更新メソッド.
		/// </summary>
		/// <param name="gaugeObj">ゲージオブジェクト</param>
		/// <param name="value">ゲージ設定値</param>
    protected abstract void UpdateGauge(T gaugeObj, float value);

    /// <summary>
    /// ゲージ値を指定した値に変更します.
    /// </summary>
    /// <param name="value">指定値 (0～1)</param>
    public void SetValue(float value)
    {
      InitIfNeeded();

      value = Mathf.Clamp(value, 0, 1f);

      // ゲージ変化アニメーション時間がない場合や、変更後の値が変更前と同じ場合
      if (_gaugeAnimationTime == 0 || Mathf.Approximately(_currentValue, value)) {
        // This path still raises onCompleteAnimation, so listeners such as GaugeLoop get their
        // callback, but it does not raise onChangeValue.
        SetValueImmediate(value);
        _onCompleteAnimation.Invoke();
        return;
      }

      // 値の指定.
      _fromValue = _currentValue;
      _toValue = value;

      // 現在のゲージを旧ゲージ値で更新.
      UpdateGauge(_currentGauge, _currentValue);
      // For an increase from 0.2 to 0.7, current shows 0.2 and the up gauge shows 0.7 at once, and
      // Update then grows current toward 0.7.
      if (_fromValue < _toValue) {			// 増加
        // 上昇ゲージが登録されている場合は新ゲージ値で更新、下降ゲージに0設定.
        if (_upGauge != null) {
          UpdateGauge(_upGauge, _toValue);
        }
        // 下降ゲージが登録されている場合は0設定.
        if (_downGauge != null) {
          UpdateGauge(_downGauge, 0f);
        }
      } else if (_fromValue > _toValue) {		// 減少
        // 上昇ゲージが登録されている場合は0設定.
        if (_upGauge != null) {
          UpdateGauge(_upGauge, 0f);
        }
        // 下降ゲージが登録されている場合は旧ゲージ値で更新、現在のゲージを新ゲージ値で更新.
        if (_downGauge != null) {
          UpdateGauge(_downGauge, _fromValue);
          UpdateGauge(_currentGauge, _toValue);
        }
      }

      // 値変化アニメーションのための設定変更.
      _elapsedTime = 0f;
      // With an animation time of 0.3, a change from 0.7 to 0.2 lasts 0.3 s when fixed and 0.3 ×
      // 0.5 = 0.15 s otherwise.
      if (_fixedAnimationTimeFlag)
      {
        // ゲージ値変化時間固定の場合.
        _totalAnimationTime = _gaugeAnimationTime;
      }
      else
      {
        // ゲージ値変化量に応じた時間割合.
        _totalAnimationTime = _gaugeAnimationTime * Mathf.Abs(_toValue - _fromValue);
      }
    }

    /// <summary>
    /// アニメーションが終了するまでYieldする版の SetValue.
    /// </summary>
    public IEnumerator SetValueAndWait(float value) {
      SetValue(value);
      // Exact equality is reached because both the last animated frame and the immediate path call
      // SetValueImmediate(_toValue).
      yield return new WaitUntil(() => _currentValue == _toValue);
    }

    /// <summary>
    /// ゲージ値を指定した値に即座に設定する.
    /// </summary>
    /// <param name="value">指定値 (0～1)</param>
    public void SetValueImmediate(float value)
    {
      InitIfNeeded();

      value = Mathf.Clamp(value, 0, 1f);

      // 値の引数指定.
      _currentValue = value;
      _fromValue = value;
      _toValue = value;

      // 旧ゲージ、新ゲージに指定した値を設定.
      UpdateGauge(_currentGauge, value);

      // 上昇ゲージが登録されている場合は0設定.
      if (_upGauge != null) { UpdateGauge(_upGauge, 0f); }
      // 下降ゲージが登録されている場合は0設定.
      if (_downGauge != null) { UpdateGauge(_downGauge, 0f); }

      // ゲージアニメーション時間をリセット.
      _elapsedTime = 0f;
      // A zero duration makes Update return early, so this stops any running animation.
      _totalAnimationTime = 0f;
    }

    /// <summary>
    /// ゲージの値を変化させる.
    /// </summary>
    protected void Update() {
      // 値が変化していない場合は何もしない.
      if (_totalAnimationTime <= 0) { return; }

      // 経過時間の更新.
      _elapsedTime += Time.deltaTime;

      // アニメーション時間をオーバーしていたら.
      if (_elapsedTime >= _totalAnimationTime) {
        // The final frame snaps all gauges to the target, so a curve that ends short of 1 still
        // lands exactly on _toValue.
        SetValueImmediate(_toValue);
        _onChangeValue.Invoke(_toValue);
        _onCompleteAnimation.Invoke();
        return;
      }

      // ゲージ変化時間から経過値割合の計算.
      var rate = _elapsedTime / _totalAnimationTime;

      // イージングを係数に適用.
      var easingRate = _gaugeMoveCurve.Evaluate(rate);

      // ゲージ変化にかかる値を算出.
      var newValue = Mathf.Clamp(_fromValue + (_toValue - _fromValue) * easingRate, 0f, 1f);

      if (_currentValue != newValue) {
        _onChangeValue.Invoke(newValue);
      }

      _currentValue = newValue;

      // 下降ゲージが登録されていてゲージ値が設定値を上回っている場合は下降ゲージを更新.
      if (_downGauge != null && _currentValue > _toValue) {
        UpdateGauge(_downGauge, _currentValue);
      } else {
        UpdateGauge(_currentGauge, _currentValue);
      }
    }

    [Serializable]
    public class ChangeEvent : UnityEvent<float> { }
  }
}
