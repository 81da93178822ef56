/*
 * Drives one gacha draw button. Initialize stores the gacha entry, fills the draw count, cost,
 * balloon and limit labels, shows the gem or point icon and rebinds the click handler. On a click,
 * IsItemShortage compares the owned amount for the entry's cost type with cost_item_count. A
 * shortage opens a yes/no alert that leads to the gem shop or starts a quest; otherwise
 * ShowConfirmPopup opens a confirmation popup with the owned and needed counts. Every click path
 * reads Dto, so Initialize must run before any click.
 */
using RALDATOR;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Card;
using Quaritro.Common;

namespace Quaritro.Card.Gacha
{
	public class GachaButtonController : MonoBehaviour {
		[SerializeField]
		private Button GachaButton;

		[SerializeField]
		private Text DropCount;

		[SerializeField]
		private Text CostItemCount;

		[SerializeField]
		private Text LimitCount;

		[SerializeField]
		private GameObject GemIcon;

		[SerializeField]
		private GameObject PointIcon;

		[SerializeField]
		private GachaItemConfirmPopup ItemConfirmPopup;

		[SerializeField]
		private GameObject goBalloon;

		[SerializeField]
		private Text lbBalloon;

		/// <summary>
		/// Set by Initialize and read on every click; its cost type and counts decide the shortage
		/// check and the popup contents.
		/// </summary>
		private GachaDetailDto Dto;

		public void Initialize(GachaDetailDto gacha)
		{
			Dto = gacha;

			if (DropCount != null)
			{
				DropCount.text = gacha.drop_count.ToString ();
			}

			if (CostItemCount != null)
			{
				CostItemCount.text = gacha.cost_item_count.ToString ();
			}

			goBalloon.SetActive (!string.IsNullOrEmpty (gacha.balloon_description));
			lbBalloon.text = gacha.balloon_description;

			if (LimitCount != null)
			{
				// A daily limit wins over a total limit: daily_limit 3 with total_limit 10 shows
				// the daily text with 3, and both at 0 hides and clears the label.
				if (gacha.daily_limit > 0)
				{
					LimitCount.gameObject.SetActive (true);
					LimitCount.text = string.Format (SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_daily_limit"), gacha.daily_limit);
				}
				else if (gacha.total_limit > 0)
				{
					LimitCount.gameObject.SetActive (true);
					LimitCount.text = string.Format (SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_total_limit"), gacha.total_limit);
				}
				else
				{
					LimitCount.gameObject.SetActive (false);
					LimitCount.text = string.Empty;
				}
			}

			if (GemIcon != null && PointIcon != null)
			{
				GemIcon.SetActive (gacha.cost_type == GachaCostType.gem);
				PointIcon.SetActive (gacha.cost_type == GachaCostType.point);
			}

			// Initialize runs again each time the owning cell redraws, so old listeners are
			// dropped first; otherwise one tap would open one popup per earlier call.
			GachaButton.onClick.RemoveAllListeners ();

			GachaButton.onClick.AddListener (() =>
			{
				if (this.IsItemShortage ())
				{
					this.ShowItemShortagePopup ();
				}
				else
				{
					this.ShowConfirmPopup ();
				}
			});
		}

		/// <summary>
		/// Gem costs are checked against gem_count, paid costs only against purchased gems, and any
		/// other type against the item named by cost_item_id; for example, a cost of 300 with 250
		/// owned is a shortage.
		/// </summary>
		private bool IsItemShortage()
		{
			switch (Dto.cost_type)
			{
				case GachaCostType.gem:
					return ItemManager.gem_count < Dto.cost_item_count;
				case GachaCostType.pay:
					return ItemManager.CountOwnItems (ItemType.gem_purchase) < Dto.cost_item_count;
				default:
					return ItemManager.CountOwnItems (Dto.cost_item_id) < Dto.cost_item_count;
			}
		}

		private void ShowItemShortagePopup()
		{
			// Only gem, paid and point costs get an alert; for other cost types a tap during a
			// shortage shows nothing.
			switch (Dto.cost_type)
			{
				case GachaCostType.gem:
				case GachaCostType.pay:
					AlertManager.ShowYesNoAlert (
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("error_popup_title"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_gem_shortage_popup"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_button_yes"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_button_no"),
						(answer) =>
					{
						if (answer)
						{
							// Answering yes leaves this scene for the shop list, opened on the gem
							// charge view.
							SceneTransitionManager.GotoScene (SceneType.ShopList, new Shop.ShopListSceneParams (Shop.ShopDisplayType.charge_gem), TransitionType.BgChange);
						}
					}, UpperViewLayer.Alert);
					break;

				case GachaCostType.point:
					AlertManager.ShowYesNoAlert (
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("error_popup_title"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_point_shortage_popup"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_button_yes"),
						SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_button_no"),
						(answer) =>
					{
						if (answer)
						{
							// For point costs, the yes answer starts a quest instead of opening
							// the shop.
							StartCoroutine (QuestStartUtil.StartQuest ());
						}
					}, UpperViewLayer.Alert);
					break;

			}
		}

		private void ShowConfirmPopup()
		{
			var data = new GachaItemUsePopupData();

			// The three cases differ only in where own_item_count comes from, matching
			// IsItemShortage; other cost types open no popup.
			switch (Dto.cost_type)
			{
				case GachaCostType.gem:
					var popup = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup);
					data.own_item_count = ItemManager.gem_count;
					data.gacha_id = Dto.m_gacha_id;
					data.gacha_count = Dto.drop_count;
					data.cost_type = Dto.cost_type;
					data.need_item_count = Dto.cost_item_count;
					popup.SetData (data);
					break;
				case GachaCostType.pay:
					var popup2 = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup);
					data.own_item_count = ItemManager.CountOwnItems (ItemType.gem_purchase);
					data.gacha_id = Dto.m_gacha_id;
					data.gacha_count = Dto.drop_count;
					data.cost_type = Dto.cost_type;
					data.need_item_count = Dto.cost_item_count;
					popup2.SetData (data);
					break;
				case GachaCostType.point:
					var popup3 = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup);
					data.own_item_count = ItemManager.CountOwnItems(Dto.cost_item_id);
					data.gacha_id = Dto.m_gacha_id;
					data.gacha_count = Dto.drop_count;
					data.cost_type = Dto.cost_type;
					data.need_item_count = Dto.cost_item_count;
					popup3.SetData (data);
					break;
				default:
					break;
			}
		}
	}
}
