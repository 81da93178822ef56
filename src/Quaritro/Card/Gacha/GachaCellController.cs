/*
 * Draws one gacha series cell. It hides the four draw buttons, loads the series background, then
 * walks the series' entries and shows the button that matches each entry's cost type. Gem, point
 * and paid entries go through SetButtonActivate, which sets interactability and tone and hands the
 * entry to that button's GachaButtonController. Ticket entries are gathered and passed together to
 * the ticket button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Card.Gacha
{
	public class GachaCellController : ItemListerCell<GachaSeriesDto>
	{
		[SerializeField]
		private RawImage BgImage;

		[SerializeField]
		private GameObject SingleButton;

		[SerializeField]
		private GameObject MultipleButton;

		[SerializeField]
		private GameObject PaymentGemButton;

		[SerializeField]
		private GameObject TicketButton;

		protected override IEnumerator DrawData(GachaSeriesDto gachaSeries)
		{
			// Hiding everything first keeps the buttons for cost types missing from this series
			// hidden.
			this.SingleButton.SetActive (false);
			this.MultipleButton.SetActive (false);
			this.PaymentGemButton.SetActive (false);
			this.TicketButton.SetActive (false);

			TextureLoader.Default.Load ("gacha/Bg_Gacha_" + gachaSeries.m_gacha_series_id + ".png", this.BgImage);

			var tickets = new List<GachaDetailDto> ();
			foreach (var gacha in gachaSeries.gacha)
			{
				switch (gacha.cost_type)
				{
					case GachaCostType.gem:
					case GachaCostType.point:
						{
							// A drop_count above 1 selects the multi-draw button, so a draw count
							// of 10 goes there and 1 goes to the single button.
							if (gacha.drop_count > 1)
							{
								this.SetButtonActivate (this.MultipleButton, gacha);
							}
							else
							{
								this.SetButtonActivate (this.SingleButton, gacha);
							}
						}
						break;

					case GachaCostType.pay:
						this.SetButtonActivate (this.PaymentGemButton, gacha);
						break;

					case GachaCostType.ticket:
						this.TicketButton.SetActive (true);
						tickets.Add (gacha);
						// Each ticket entry overwrites this setting, so the last ticket in the
						// list decides it.
						this.TicketButton.GetComponent<Button> ().interactable = gacha.is_enable;
						break;
				}
			}

			if (tickets.Count > 0)
			{
				this.TicketButton.GetComponent<GachaTicketButtonController> ().Initialize (tickets);
			}
				
			yield break;
		}

		private void SetButtonActivate(GameObject original, GachaDetailDto gacha)
		{
			original.SetActive (true);

			var controller = original.GetComponent<GachaButtonController> ();

			original.GetComponent<Button> ().interactable = gacha.is_enable;

			// Disabled buttons get full tone on every UIEffect below them, inactive ones included;
			// enabled buttons get none.
			if (!gacha.is_enable)
			{
				var uiEffects = original.GetComponentsInChildren<Coffee.UIExtensions.UIEffect> (true);
				foreach (var uiEffect in uiEffects)
				{
					uiEffect.toneLevel = 1.0f;
				}
			}
			else
			{
				foreach (var uiEffect in original.GetComponentsInChildren<Coffee.UIExtensions.UIEffect> (true))
				{
					uiEffect.toneLevel = 0f;
				}
			}

			controller.Initialize (gacha);
		}
	}
}
