/*
 * Sets up one difficulty tab: both labels get localized text for the difficulty, and an optional
 * balloon shows the additional label. The tab's Toggle switches between the active and inactive
 * visuals and reports its difficulty when turned on.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class QuestAreaDifficultyTabController : MonoBehaviour
    {
        [SerializeField]
        private Toggle _tgThis;

        [SerializeField]
        private GameObject _goActive;

        [SerializeField]
        private GameObject _goInactive;

        [SerializeField]
        private Text _lbActive;

        [SerializeField]
        private Text _lbInactive;

        [SerializeField]
        private Image _imgBalloon;

        [SerializeField]
        private Text _lbBalloon;

        public void Initialize(QuestAreaDifficultyTabInfo data, AreaDifficulty defaultActiveType, Action<AreaDifficulty> onActivated)
        {
            var difficulty = data.Difficulty;
            var text = ExternalTextController.Instance.GetText($"routine_area_difficulty_tab_{difficulty}");
            this._lbActive.text = text;
            this._lbInactive.text = text;

            this._imgBalloon.gameObject.SetActive(data.AdditionalLabel != null);
            if(data.AdditionalLabel != null)
            {
                this._lbBalloon.text = data.AdditionalLabel.comment;
            }

            this._tgThis.onValueChanged.RemoveAllListeners();
            this._tgThis.onValueChanged.AddListener((bool isOn) =>
            {
                // An active tab cannot be clicked off, so some other tab must be chosen to leave
                // it.
                this._tgThis.interactable = !isOn;
                this._goActive.SetActive(isOn);
                this._goInactive.SetActive(!isOn);
                if(isOn)
                {
                    onActivated(difficulty);
                }
            });
            // This runs after the listener is added, so if it turns the default tab on, the
            // visuals switch and onActivated fires during Initialize.
            this._tgThis.isOn = difficulty == defaultActiveType;
        }
    }
}
