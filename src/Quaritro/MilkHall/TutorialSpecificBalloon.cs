/*
 * Shows a tutorial message in a popup balloon. Its back-key handler skips the base behaviour, so
 * the back key leaves the balloon on screen.
 */
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
    public class TutorialSpecificBalloon : PopupBase
    {
        [SerializeField]
        private Text _text = null;

        public void SetText(string message)
        {
            _text.text = message;
        }

        public override void OnClickBackKey()
        {
            // do nothing
        }
    }
}
