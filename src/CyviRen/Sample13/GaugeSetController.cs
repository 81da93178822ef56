/*
 * Drives four gauges of different types with the same value so that they can be compared side by
 * side. Start sets each gauge to 0 at once. Then, every 2 seconds, one random value in 0..1 is
 * animated into all four through SetValue. AddTo(this) ties the interval subscription to this
 * component's lifetime.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using RALDATOR.UI;
using System;

namespace CyviRen.Sample13 {
  /// <summary>
  /// Gauge制御
  /// </summary>
  public class GaugeSetController : MonoBehaviour {
    [SerializeField] private SlicedGauge _gauge1;
    [SerializeField] private AnchorGauge _gauge2;
    [SerializeField] private FilledGauge _gauge3;
    [SerializeField] private CustomGauge _gauge4;

    // Use this for initialization
    void Start () {
      var gauges = new List<IGauge>() { _gauge1, _gauge2, _gauge3, _gauge4 };
      foreach (var gauge in gauges) {
        gauge.SetValueImmediate(0f);
      }
      Observable.Interval(TimeSpan.FromSeconds(2)).Subscribe(_ => {
        var value = UnityEngine.Random.Range(0f, 1f);
        foreach (var gauge in gauges) {
          gauge.SetValue(value);
        }
      }).AddTo(this);
    }
  }
}
