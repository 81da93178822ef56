/*
 * Draws one medal-shop exchange entry whose reward is an item: cost, remaining stock, how many the
 * player owns, end date and an icon. It then wires the exchange button. The button's checks run in
 * the same order as in the card cell, and the buy popup receives the entry. _Exchange holds a
 * request sequence that, on success, refreshes the medal shop controller and shows a completion
 * alert.
 */
using Quaritro.Shop.ShopUseGem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseMedal
{
	public class ItemCell : ItemListerCell<ExchangeShopItemDto>
	{
		[SerializeField]
		private ShopBuyItemsPopup pfBuyItemsPopup;

		[SerializeField]
		private Text _costText;

		[SerializeField]
		private Text _stockText;

		[SerializeField]
		private Text _ownCountText;

		[SerializeField]
		private Text lbEndDate;

		[SerializeField]
		private RawImage _itemIconImage;

		[SerializeField]
		private Button _detailButton;

		[SerializeField]
		private Button _exchangeButton;

		[SerializeField]
		private GameObject _exchangeButtonActive;

		[SerializeField]
		private GameObject _exchangeButtonInactive;

		protected override IEnumerator DrawData(ExchangeShopItemDto data)
		{
			this._costText.text = data.cost_count.ToString();
			// A zero limit shows the unlimited label; otherwise the remaining count is limit_count
			// minus exchange_count.
			this._stockText.text = ((data.limit_count == 0) ? SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_infinit") : string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_times_remaining"), data.limit_count - data.exchange_count));
			// The owned count is queried for the single reward id and prefixed with a
			// multiplication sign, giving text such as ×3.
			this._ownCountText.text = "×" + ItemManager.CountOwnItems(new int[]
			{
				data.give_id
			});
			this.lbEndDate.text = StringUtil.FormatEndDate(data.end_date, null, null);
			// The icon arrives through the callback, and the coroutine does not wait for it, so
			// the rest of the cell is set before the texture appears.
			TextureLoader.Item.LoadOrDownload(data.give_id, delegate(Texture2D texture)
			{
				this._itemIconImage.texture = texture;
			});
			// The detail button is always disabled for item entries.
			this._detailButton.interactable = false;
			this._exchangeButtonActive.SetActive(!data.IsOutOfStock);
			this._exchangeButtonInactive.SetActive(data.IsOutOfStock);
			// Cleared before adding, so a redrawn cell keeps a single handler bound to its current
			// data.
			this._exchangeButton.onClick.RemoveAllListeners();
			this._exchangeButton.onClick.AddListener(delegate()
			{
				// Checks run in order: out of stock, then missing player data (silent), then too
				// few medals. The buy popup opens with this entry only if all three pass.
				if (data.IsOutOfStock)
				{
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_limit_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_limit_message"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
					return;
				}
				PlayerData playerData = SingletonBehaviour<ContentsDataManager>.Instance.playerData;
				if (playerData == null)
				{
					return;
				}
				if (ItemManager.medal_count < data.cost_count)
				{
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_medal_lack_of_medals"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
					return;
				}
				ShopBuyItemsPopup shopBuyItemsPopup = UpperViewManager.CreateAndShow<ShopBuyItemsPopup>(this.pfBuyItemsPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
				shopBuyItemsPopup.Init(data, null);
			});
			yield break;
		}

		private IEnumerator _Exchange(ExchangeShopItemDto data)
		{
			// Builds the same request as the card cell, but on success it calls Refresh rather
			// than GetAndRefresh.
			ExchangeFinishApi api = new ExchangeFinishApi();
			api.AddPostParameter<ow<int, int, string, int>>(new ow<int, int, string, int>(data.m_exchange_shop_id, 1, data.cost_type.ToString(), data.cost_count));
			bool succeeded = false;
			yield return api.ConnectAndWait<ExchangeFinishDto>(delegate(bool suc, ExchangeFinishDto dto)
			{
				succeeded = suc;
			});
			// A failed call ends the coroutine without a refresh or an alert.
			if (!succeeded)
			{
				yield break;
			}
			UnityEngine.Object.FindObjectOfType<ShopUseMedalController>().Refresh(null);
			AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
			yield break;
		}
	}
}
