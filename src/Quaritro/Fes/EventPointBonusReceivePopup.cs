/*
 * Shows the fes point bonuses received in a popup. SetData stores a close callback and fills the
 * list only when it is non-empty. The close button and the back key both go through CoClose, which
 * calls the callback, waits one frame, and then hides and destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.EventRanking;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using DG.Tweening;

namespace Quaritro.Fes
{
	public class EventPointBonusReceivePopup : PopupBase
	{
		[Header("Buttons")]
		[SerializeField]
		private Button CloseButton;

		[Header("子コントローラ")]
		[SerializeField]
		private EventPointBonusListController _itemListView;

		private Action onClose;

		private void Awake()
		{
			CloseButton.onClick.AddListener(() =>
			{

				StartCoroutine(CoClose());
			});
		}

		public void SetData(List<FesBonusDto.FesBonusLists.PointBonus> bonusList, Action onClose)
		{
			this.onClose = onClose;
			// A null or empty list leaves the list view as it was, but the close callback is still
			// stored.
			if (bonusList != null && bonusList.Count > 0)
			{
				this._itemListView.SetItemList(bonusList);
			}
		}

		private IEnumerator CoClose()
		{
			// The caller is notified one frame before the popup is destroyed. A null callback is
			// skipped.
			onClose?.Invoke();
			yield return null;
			HideAndDestroySelf();
		}

		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (this.CloseButton != null)
			{
				// The back key takes the same route as pressing the close button, so the callback
				// runs in both cases.
				this.CloseButton.onClick.Invoke();
			}
		}
	}
}
