using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Story
{
    /// <summary>
    /// One condition of a release condition popup: its description, whether it is met, and a
    /// button that leads to where it can be met.
    /// </summary>
    public class StorySecondReleaseConditonCell : MonoBehaviour
    {
        public class CellData
        {
            public string Description { get; private set; }
            public string ButtonText { get; private set; }
            public bool IsCleared { get; private set; }
            public Action OnClick { get; private set; }

            public CellData(string description, string buttonText, bool isCleared, Action onClick)
            {
                Description = description;
                ButtonText = buttonText;
                IsCleared = isCleared;
                OnClick = onClick;
            }
        }

        [SerializeField]
        private Text _description;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Text _buttonText;
        [SerializeField]
        private GameObject _clearedMark;

        /// <summary>
        /// A met condition shows its mark instead of the button. onClick runs after the data's own
        /// action.
        /// </summary>
        public void SetData(CellData data, Action onClick)
        {
            _description.text = data.Description;
            _buttonText.text = data.ButtonText;
            _clearedMark.SetActive(data.IsCleared);
            _button.gameObject.SetActive(!data.IsCleared);
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                data.OnClick?.Invoke();
                onClick?.Invoke();
            });
        }
    }
}
