/*
 * Shows a numeric stepper and a drum-roll date picker, and keeps a label showing the picked date
 * as yyyy/MM/dd.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace CyviRen.Sample21
{
    public class Sample21Controller : SceneControllerBase
    {
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [SerializeField] private NumericStepper _stepper = null;
        [SerializeField] private DrumRollDateInput _dateInput = null;
        [SerializeField] private UnityEngine.UI.Text _currentDateText = null;

        private void Awake()
        {
            // Added in Awake, so it is in place before Init runs in OnEnterScene.
            _dateInput.onChangeValue.AddListener(delegate (System.DateTime date)
            {
                _currentDateText.text = date.ToString("yyyy/MM/dd");
            });
        }

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            _stepper.InitValues(50, 0, 100);

            _dateInput.Init(1980, 2010, 2000);
            // The label is written directly after Init rather than waiting for a change event, so
            // it shows the starting date immediately.
            _currentDateText.text = _dateInput.currentDate.ToString("yyyy/MM/dd");

            yield break;
        }
    }
}
