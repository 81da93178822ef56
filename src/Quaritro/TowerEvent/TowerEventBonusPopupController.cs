/*
 * Fills the tower event bonus popup: title and messages, one cell per bonus, and either custom
 * bottom buttons or the default close button. Every close path hides and destroys the popup,
 * passing a callback that runs the pressed button's URL scheme, if any, and then the onClose
 * action. A short timer afterwards scrolls the list back to the top.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Quaritro.Common;
using Quaritro.Home;
using Quaritro.Model;
using Quaritro.Tutorial;
using Quaritro.Menu;
using UniRx;
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
    public class TowerEventBonusPopupController : PopupBase
    {
        [SerializeField]
        private UnityEngine.UI.Text _popupTitleText;
        [SerializeField]
        private UnityEngine.UI.Text _upperMessageText;
        [SerializeField]
        private UnityEngine.UI.Text _lowerMessageText;
        [SerializeField]
        private UnityEngine.UI.Button _popupCloseButton;

        [SerializeField]
        private ScrollRect _listScrollRect;
        [SerializeField]
        private Transform _bonusListGrid;
        [SerializeField]
        private Transform _buttonGrid;

        [SerializeField]
        private TowerEventBonusPopupCell _bonusCellPrototype;
        [SerializeField]
        private UnityEngine.UI.Button[] _buttonPrototypes;

        private const float BUTTON_WIDTH = 296.0f;

        #region public

        public void DrawData(PopupBody popupData, Action onClose)
        {
            // Without data or a bonus list, the problem is reported and the popup is removed at
            // once, so onClose is never called.
            if (popupData == null || popupData.bonus_list == null)
            {
                ErrorReportApi.SendClientErrorReport("necessary data is null, so could not show popup.");
                HideAndDestroySelf();
                return;
            }

            _popupTitleText.text = popupData.title;
            _upperMessageText.text = popupData.sub_title;
            _lowerMessageText.text = popupData.contents;
            // The message texts are always assigned but are shown only when non-empty.
            _upperMessageText.gameObject.SetActive(!string.IsNullOrEmpty(popupData.sub_title));
            _lowerMessageText.gameObject.SetActive(!string.IsNullOrEmpty(popupData.contents));

            _bonusCellPrototype.gameObject.SetActive(false);

            // Old children of the grid are destroyed first, so a second DrawData does not append
            // to the earlier list.
            foreach (Transform child in _bonusListGrid)
            {
                Destroy(child.gameObject);
            }

            foreach (var bonusData in popupData.bonus_list)
            {
                // Null entries are skipped, so the list can show fewer cells than bonus_list has
                // entries.
                if (bonusData == null)
                {
                    continue;
                }

                var bonusCell = Instantiate(_bonusCellPrototype, _bonusListGrid);
                bonusCell.gameObject.SetActive(true);
                bonusCell.DrawData(bonusData);
            }

            if (popupData.bottom_buttons != null && popupData.bottom_buttons.Count > 0)
            {
                // Custom buttons replace the close button. Each button's prototype is picked by
                // using its ButtonType value as an index into _buttonPrototypes; for example, a
                // type value of 1 uses the second prototype.
                _popupCloseButton.gameObject.SetActive(false);

                foreach (var buttonData in popupData.bottom_buttons)
                {
                    var prototype = _buttonPrototypes[(int)buttonData.ButtonType];
                    var buttonInstance = Instantiate(prototype, _buttonGrid);
                    var transform = buttonInstance.GetComponent<RectTransform>();
                    var position = transform.localPosition;
                    position.Set(BUTTON_WIDTH, transform.localPosition.y, transform.localPosition.z);
                    buttonInstance.GetComponentInChildren<Text>().text = buttonData.name;
                    // Each lambda captures its own loop buttonData (per iteration in C# 5 and
                    // later), so every button runs its own URL scheme before onClose.
                    buttonInstance.onClick.AddSingleListener(() =>
                    {
                        HideAndDestroySelf(() =>
                        {
                            if (buttonData.url_scheme != null)
                            {
                                UrlSchemeController.ActionUrlScheme(buttonData.url_scheme);
                            }
                            if (onClose != null)
                            {
                                onClose();
                            }
                        });
                    });
                    buttonInstance.gameObject.SetActive(true);
                }
            }
            else
            {
                _popupCloseButton.gameObject.SetActive(true);
                _popupCloseButton.onClick.AddSingleListener(() =>
                    {
                        HideAndDestroySelf(() =>
                        {
                            if (onClose != null)
                            {
                                onClose();
                            }
                        });
                    });
            }

            // Scrolls back to the top 0.1 s later rather than now. AddTo(this) disposes the timer
            // with this component, so it does not touch a destroyed scroll view.
            Observable.Timer(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    _listScrollRect.verticalNormalizedPosition = 1.0f;
                }).AddTo(this);
        }
        #endregion
    }
}
