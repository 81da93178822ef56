/*
 * Lists the selectable years in a popup, marks the target year and reports the chosen one. A
 * selection hides the popup first and calls onSelect after hiding. The close button and the back
 * key hide the popup without a selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UpperView;

namespace Quaritro.RevivalList {
	public class RevivalSortPopup : PopupBase {
		[SerializeField] Button _popupCloseButton;
		[SerializeField] Transform _levelListGrid;
		[SerializeField] ScrollRect _listScrollRect;
		[SerializeField] RevivalSortPopupCell _levelCellPrototype;

		public void DrawData(List<int> displayYearList, int targetYear, UnityAction<int> onSelect) {
			_levelCellPrototype.gameObject.SetActive(false);
			// Clears cells left from an earlier draw before new ones are created.
			foreach (var item in _levelListGrid) { Destroy(((Transform)item).gameObject); }

			foreach (var displayYear in displayYearList) {
				var item = Instantiate(_levelCellPrototype, _levelListGrid);
				item.gameObject.SetActive(true);
				item.DrawData(
					displayYear,
					displayYear == targetYear,
					(year) => {
						// onSelect runs only after hiding; with a null onSelect a tap just closes
						// the popup.
						HideAndDestroySelf(() => {
							onSelect?.Invoke(year);
						});
					}
				);
			}

			_popupCloseButton.onClick.AddSingleListener(
				() => {
					HideAndDestroySelf();
				}
			);

			// Scrolls to the top (normalized 1) 0.1 s after drawing; AddTo ends the timer together
			// with this popup.
			Observable.Timer(TimeSpan.FromSeconds(0.1)).Subscribe(_ => {
				_listScrollRect.verticalNormalizedPosition = 1.0f;
			}).AddTo(this);
		}

		public override void OnClickBackKey() {
			//ポップアップを開いているときはそちらの処理
			base.OnClickBackKey();

			if (_popupCloseButton != null) {
				_popupCloseButton.onClick.Invoke();
			}
		}
	}
}
