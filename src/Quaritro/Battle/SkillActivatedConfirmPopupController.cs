/*
 * A yes/no popup that lists skill cells and reports the player's choice. It clones one hidden cell
 * template per data entry. Either button hides and destroys the popup and passes true or false to
 * the caller's callback; an empty list does the same with false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class SkillActivatedConfirmPopupController : PopupBase
    {
        [SerializeField]
        Button _noButton;

        [SerializeField]
        Button _yesButton;

        [SerializeField]
        Transform _skillGrid;

        [SerializeField]
        SkillActivatedConfirmPopupCell _skillPrototye;

        public void DrawPopup(List<SkillActivatedConfirmPopupData> cellDataList, Action<bool> onCloseCallback)
        {
            if (cellDataList == null || cellDataList.Count == 0)
            {
                ErrorReportApi.SendClientErrorReport("cell data list is empty, so could not show popup.");
                // The caller still receives false, so a coroutine waiting on this popup is
                // released.
                HideAndDestroySelf(() => { ExecuteCallback(false, onCloseCallback); });
                return;
            }

            // Clones copy the template's inactive state, so each clone is switched on only after
            // DrawCell has filled it.
            _skillPrototye.gameObject.SetActive(false);
            foreach (var cellData in cellDataList)
            {
                var clone = Instantiate(_skillPrototye, _skillGrid);
                clone.DrawCell(cellData);
                clone.gameObject.SetActive(true);
            }

            // Clearing the runtime listeners first keeps a repeated DrawPopup call from stacking
            // several close actions on one button.
            _noButton.onClick.RemoveAllListeners();
            _noButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() => { ExecuteCallback(false, onCloseCallback); });
            });

            _yesButton.onClick.RemoveAllListeners();
            _yesButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() => { ExecuteCallback(true, onCloseCallback); });
            });
        }

        void ExecuteCallback(bool agreed, Action<bool> callback)
        {
            // A null callback is allowed and is skipped.
            callback?.Invoke(agreed);
        }

    }
}
