/*
 * Popup shown after a discard that displays the player's current medal count and closes through
 * its OK button, handing the caller's callback to HideAndDestroySelf.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Common;
using RALDATOR.UpperView;
using Quaritro.Card;

namespace Quaritro.CardDiscard
{
    public class CardDiscardResultPopup: PopupBase
    {
        [Header("Button")]
		[SerializeField]
		private Button pbOK;

		[Header("Label")]
		[SerializeField]
		private Text lbMedal;

		public void Init(Action closeCallback_)
		{
			pbOK.onClick.AddListener(() =>
			{
				HideAndDestroySelf(closeCallback_);
			});

			// The n0 format adds group separators and no decimals; for example, 12345 becomes
			// "12,345" in an English culture.
			lbMedal.text = String.Format("{0:n0}", ItemManager.medal_count);
		}

		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			// The back key takes the same path as tapping OK, so the close callback still runs.
			if (pbOK != null)
				pbOK.onClick.Invoke();
		}
    }
}
