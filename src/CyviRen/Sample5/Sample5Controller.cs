/*
 * Tutorial demo. OnAppearScene starts the scenario, waits half a second, then moves it to its
 * start phase with the show-popup button. While a tutorial runs, showing the popup advances the
 * scenario to its popup phase, and the close button does not hide the popup. With no tutorial
 * running, the close button hides it.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen.Sample5
{
    public class Sample5Controller : SceneControllerBase
    {
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [SerializeField] private UnityEngine.UI.Button _showPopupButton = null;
        [SerializeField] private TutorialPopup _tutorialPopup = null;
        [SerializeField] private TutorialScenario _tutorialScenario = null;

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            _showPopupButton.onClick.AddListener(delegate
            {
                // The callback runs once showing completes, so the scenario reaches its popup
                // phase only when the popup is fully shown.
                UpperViewManager.Show(_tutorialPopup.gameObject, completeCallback: delegate
                {
                    if (TutorialManager.isRunning)
                    {
                        _tutorialScenario.GotoShowPopupPhase(_tutorialPopup);
                    }
                });
            });

            _tutorialPopup.onTapCloseButton.AddListener(delegate
            {
                if (TutorialManager.isRunning)
                {
                    // While a tutorial runs, a close tap does not hide the popup here.
                    return;
                }

                UpperViewManager.Hide(_tutorialPopup.gameObject);
            });

            yield break;
        }

        public override IEnumerator OnAppearScene()
        {
            // Started without yielding, so the half-second wait below runs alongside it and
            // GotoStartPhase is called after PlayTutorial has begun.
            StartCoroutine(_tutorialScenario.PlayTutorial());

            yield return new WaitForSeconds(0.5f);

            _tutorialScenario.GotoStartPhase(_showPopupButton);
        }
    }
}
