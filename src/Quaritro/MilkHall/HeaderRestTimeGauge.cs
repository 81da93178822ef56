/*
 * Shows the remaining time of a timed run as a text countdown and a slider. SetData takes the full
 * span from start to base end and hands the seconds left until the actual end to the countdown
 * text. Each frame the slider shows the remaining share of the span, and the countdown's time-out
 * is forwarded through onFinishTime.
 */
using RALDATOR.ResourceLoader;
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using UnityEngine.Events;

namespace Quaritro.MilkHall
{
    public class HeaderRestTimeGauge : MonoBehaviour
    {
        [SerializeField] private Slider _gauge;
        [SerializeField] private CountdownTimerText _restTimeText;

        private int _totalSeconds;

        public System.Action onFinishTime { private get; set; }

        private void Awake()
        {
            _restTimeText.onTimeOut.AddListener(() =>
            {
                if (onFinishTime != null)
                {
                    onFinishTime();
                }
            });
        }

        public void SetData(DateTime currentDateTime, DateTime startDateTime, DateTime endDateTime, DateTime baseEndDateTime)
        {
            // For example, a start of 10:00 and a base end of 11:00 give 3600.
            _totalSeconds = (int)(baseEndDateTime - startDateTime).TotalSeconds;
            _restTimeText.SetRestSecond((int)(endDateTime - currentDateTime).TotalSeconds);
        }

        private void Update()
        {
            // Before SetData the total is 0, and this skip avoids dividing by zero.
            if (_totalSeconds == 0)
            {
                return;
            }

            _gauge.value = _restTimeText.restSecond / _totalSeconds;
        }
    }
}
