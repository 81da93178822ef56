/*
 * Builds the tower-event result bonus popup. DrawData clones a hidden cell prototype once per
 * bonus into the grid, and each cell shows the bonus description and icon. It also wires the close
 * button to hide and destroy the popup and then run onClose, and scrolls the list to the top
 * shortly after.
 */
using System;
using System.Collections.Generic;
using Quaritro.Battle.Result;
using Quaritro.Common;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
    public class TowerEventResultBonusPopupCell : MonoBehaviour
    {
        [SerializeField] private Text _bonusNameText;
        [SerializeField] private BonusIcon _bonusIconController;

        public void DrawData(TowerEventResultBonusData bonusData)
        {
            _bonusNameText.text = bonusData.MFesTowerLevelBonus.Description;
            StartCoroutine(_bonusIconController.DrawData(bonusData.MFesTowerLevelBonus, false));
        }
    }
    public class TowerEventResultBonusPopupController : PopupBase
    {
        [SerializeField] private Button _popupCloseButton;
        [SerializeField] private Transform _bonusListGrid;
        [SerializeField] private ScrollRect _listScrollRect;
        [SerializeField] private TowerEventResultBonusPopupCell _bonusCellPrototype;

        public void DrawData(List<TowerEventResultBonusData> bonusList, UnityAction onClose)
        {
            // A null list reports an error and closes the popup without calling onClose.
            if(bonusList == null)
            {
                ErrorReportApi.SendClientErrorReport("bonus list is null, so could not show popup.");
                HideAndDestroySelf(null);
                return;
            }

            // The prototype stays hidden so only the clones show as entries. An empty list leaves
            // no visible cells.
            _bonusCellPrototype.gameObject.SetActive(false);

            foreach (var bonus in bonusList)
            {
                var cell = Instantiate(_bonusCellPrototype, _bonusListGrid);
                cell.gameObject.SetActive(true);
                cell.DrawData(bonus);
            }

            _popupCloseButton.onClick.AddSingleListener(() => HideAndDestroySelf(() => 
                {
                    if (onClose != null)
                    {
                        onClose();
                    }
                }));

            // After 0.1 seconds the list is scrolled to the top, where 1 is the top end. AddTo
            // ties the subscription to this component's lifetime.
            Observable.Timer(TimeSpan.FromSeconds(0.1f)).
                Subscribe(_ =>
                {
                    _listScrollRect.verticalNormalizedPosition = 1f;
                }).
                AddTo(this);
        }
    }
}
