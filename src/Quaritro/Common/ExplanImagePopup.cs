/*
 * Sets up a popup with a title and an image that is loaded or downloaded from filePath into a
 * RawImage. It has a close button and an optional yes button. Closing hides and destroys the popup
 * and then calls onClose.
 */
using Quaritro.Model;
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Common {
    public class ExplanImagePopup : PopupBase {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _yesButtonLabel;
        [SerializeField]
        private RawImage _explainImage;
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _yesButton;

        public void Initialize(string filePath, string title, Action onYesClick = null, string yesButtonLabel = "", Action onClose = null) {
            TextureLoader.Default.LoadOrDownload(filePath, _explainImage, null);
            // タイトル文言
            _titleLabel.text = title;
            // The popup is hidden before onClose runs, so onClose sees the popup already on its
            // way out.
            _closeButton.onClick.AddListener(() => {
                HideAndDestroySelf(null);
                if (onClose != null) { onClose(); }
            });
            // Yesボタンの表示制御
            if (onYesClick != null) {
                _yesButton.gameObject.SetActive(true);
                _yesButtonLabel.text = yesButtonLabel;
                // A yes click only calls onYesClick. It does not close the popup.
                _yesButton.onClick.AddListener(() => {
                    onYesClick();
                });
            }
        }
    }
}
