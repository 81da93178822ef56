using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using RALDATOR.UI;

namespace RALDATOR.UI
{
    /// <summary>
    /// 基本的なゲージインターフェース
    /// </summary>
    public interface IGauge
    {
        /// <summary>
        /// onChangeValue takes a float as the value changes; onCompleteAnimation fires when the
        /// animation ends.
        /// </summary>
        UnityEventFloat onChangeValue { get; }
        UnityEvent onCompleteAnimation { get; }
        /// <summary>
        /// 現在の値
        /// </summary>
        /// <value>The current value.</value>
        float currentValue { get; }
        /// <summary>
        /// 設定する値のキャッシュ
        /// </summary>
        float fromValue { get; }
        /// <summary>
        /// 目標値
        /// </summary>
        /// <value>The value.</value>
        float toValue { get; }
        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="value">Value.</param>
        void SetValue(float value);
        
        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="value">Value.</param>
        IEnumerator SetValueAndWait(float value);
        /// <summary>
        /// 即座に値を設定
        /// </summary>
        /// <param name="value">Value.</param>
        void SetValueImmediate(float value);
    }
}
