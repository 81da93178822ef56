/*
 * Drives the shared ticket button for all ticket-cost entries of a series. Initialize tints the
 * button white if any one entry is affordable and gray otherwise. A click opens one confirmation
 * popup that lists every entry with its owned and needed counts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card.Gacha
{
	public class GachaTicketButtonController : MonoBehaviour {
		[SerializeField]
		private GachaTicketConfirmPopup pfGachaTicketConfirmPopup;

		[SerializeField]
		private Button GachaButton;

		List<GachaDetailDto> GachaList;

		public void Initialize(List<GachaDetailDto> gachaList)
		{
			GachaList = gachaList;

			var isEnough = false;
			// One affordable ticket is enough: owning 2 of a ticket that costs 1 makes the button
			// white even if the others are short.
			foreach (var gacha in GachaList)
			{
				if (ItemManager.CountOwnItems (gacha.cost_item_id) >= gacha.cost_item_count)
				{
					isEnough = true;
					break;
				}
			}

			var color = isEnough ? Color.white : Color.gray;
			GachaButton.GetComponent<GraphicColorTransition> ().SetColorImmediate (color);

			GachaButton.onClick.AddSingleListener (() =>
			{
				this.ShowConfirmPopup ();
			});
		}

	    private void ShowConfirmPopup()
		{
			var data = new List<GachaItemUsePopupData> ();

			foreach (var gacha in GachaList)
			{
				var item = new GachaItemUsePopupData ();
				item.gacha_id = gacha.m_gacha_id;
				item.item_id = gacha.cost_item_id;
				item.own_item_count = ItemManager.CountOwnItems (gacha.cost_item_id);
				item.need_item_count = gacha.cost_item_count;
				data.Add (item);
			}
				
			var popup = UpperViewManager.CreateAndShow<GachaTicketConfirmPopup>(pfGachaTicketConfirmPopup);
			popup.SetData (data);
		}
	}
}
