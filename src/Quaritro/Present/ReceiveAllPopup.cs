/*
 * Lists the presents received at once and, on close, refreshes the present list before removing
 * itself. SetData marks the last entry so its cell can hide the divider, then hands the list to
 * the child view.
 */
using Quaritro.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Tutorial;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Present
{
	public class ReceiveAllPopup : PopupBase
	{

		[Header("Buttons")]
		[SerializeField] private Button CloseButton;

		[Header("子コントローラ")]
		[SerializeField] private ReceiveListerView ItemListView;

		private System.Action onClose;

		private void Awake()
		{
			CloseButton.onClick.AddListener(() =>
			{
				StartCoroutine(CoClose());
			});
		}

        public void SetData( PresentReceivePopupData data, Action onClose )
		{
			this.onClose = onClose;
			// A null list leaves the child view untouched; an empty list is passed on without any
			// entry being marked.
			if( data.received_list != null )
			{
				if( data.received_list.Count > 0 )
				{
					data.received_list.Last().IsLast = true;
				}
				ItemListView.SetItemList( data.received_list );
			}

		}
		
		private IEnumerator CoClose()
		{
			// The caller's callback runs first. The present list refresh is awaited before the
			// popup is destroyed, so the list is up to date when it reappears.
			onClose();
			yield return PresentListController.Main.CoGetAndRefresh();
			HideAndDestroySelf();
		}
	
		public override void OnClickBackKey()
		{
			base.OnClickBackKey();

			// The back key closes the popup through the same path as the close button.
			if (CloseButton != null)
			{
				CloseButton.onClick.Invoke();
			}
		}
	}
}
