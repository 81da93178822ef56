/*
 * Draws one medal-shop exchange entry whose reward is a card: cost, remaining stock, end date and
 * a card thumbnail. It then wires thumbnail taps and the exchange button. DrawData runs as a
 * coroutine. The thumbnail is created on the first draw and reused on later draws. Tap handlers
 * are attached only after the thumbnail reports that loading has finished. The exchange button
 * runs the stock, player-data and medal checks before opening the buy popup with the entry.
 * _Exchange holds a separate request sequence that refreshes the medal shop and confirms on
 * success.
 */
using Quaritro.Shop.ShopUseGem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseMedal
{
	public class CardCell : ItemListerCell<ExchangeShopItemDto>
	{
		[SerializeField]
		private ShopBuyItemsPopup pfBuyItemsPopup;

		[SerializeField]
		private Quaritro.Card.CardDetailController pfCardDetailPopup;

		[SerializeField]
		private Quaritro.Card.BigThumbnailItemController _cardObject;

		[SerializeField]
		private Text _costText;

		[SerializeField]
		private Text _stockText;

		[SerializeField]
		private Text lbEndDate;

		[SerializeField]
		private Button _exchangeButton;

		[SerializeField]
		private GameObject _exchangeButtonActive;

		[SerializeField]
		private GameObject _exchangeButtonInactive;

		/// <summary>
		/// Thumbnail instance owned by this cell; null until the first DrawData, then kept for
		/// every later redraw of the cell.
		/// </summary>
		private Quaritro.Card.BigThumbnailItemController _cardController;

		protected override IEnumerator DrawData(ExchangeShopItemDto data)
		{
			this._costText.text = data.cost_count.ToString();
			// A limit_count of 0 means unlimited and shows the infinite label. Otherwise the
			// remaining count is limit minus exchanged: for example, a limit of 5 with 2 exchanged
			// puts 3 into the localized template.
			this._stockText.text = ((data.limit_count == 0) ? SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_infinit") : string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_times_remaining"), data.limit_count - data.exchange_count));
			this.lbEndDate.text = StringUtil.FormatEndDate(data.end_date, null, null);
			// Instantiating only when null keeps one thumbnail per cell. The (35, -70) local shift
			// is therefore applied once, so repeated redraws do not move the thumbnail further.
			if (this._cardController == null)
			{
				this._cardController = UnityEngine.Object.Instantiate<Quaritro.Card.BigThumbnailItemController>(this._cardObject, base.transform);
				this._cardController.transform.localPosition += new Vector3(35f, -70f);
			}
			this._cardController.StartDrawData(new Quaritro.Card.ThumbnailDrawData
			{
				m_card_id = data.MCard.m_card_id,
				limit_break = new int?(data.limit_break),
				display_limit_break_flag = new bool?(data.display_limit_break_flag),
				scale = 0.8f,
				chara_name = data.MCard.MChara.chara_name
			});
			// Checks the load flag each frame and resumes only once the thumbnail has finished
			// loading, so the handlers below are attached after the draw completes.
			yield return new WaitWhile(() => !this._cardController._isLoadFinish);
			// Clearing first matters because the same cell can be drawn again. Without it, each
			// DrawData would add another handler and one tap would open several popups.
			this._cardController.onClick.RemoveAllListeners();
			this._cardController.onClick.AddListener(delegate()
			{
				Quaritro.Card.CardDetailController cardDetailController = UpperViewManager.CreateAndShow<Quaritro.Card.CardDetailController>(this.pfCardDetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
				// The detail popup is built from give_id, not from the MCard id used for the
				// thumbnail.
				Quaritro.Card.CardSummaryDto card = new Quaritro.Card.CardSummaryDto
				{
					m_card_id = data.give_id
				};
				cardDetailController.Initialize(card, true, null, false, null, false);
			});
			this._cardController.onLongTap.RemoveAllListeners();
			// Long tap forwards to the click event, so both gestures open the same detail popup.
			this._cardController.onLongTap.AddListener(new UnityAction(this._cardController.onClick.Invoke));
			// Only the button visuals change with stock; the button stays clickable and its
			// handler reports the limit instead.
			this._exchangeButtonActive.SetActive(!data.IsOutOfStock);
			this._exchangeButtonInactive.SetActive(data.IsOutOfStock);
			this._exchangeButton.onClick.RemoveAllListeners();
			this._exchangeButton.onClick.AddListener(delegate()
			{
				// Checks run in order: out of stock shows the limit alert, and missing player data
				// does nothing. Too few medals shows the shortage alert, for example 90 medals
				// against a cost of 100. Only when all checks pass does the buy popup open.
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

		/// <summary>
		/// Posts one exchange request built from the shop id, the literal 1, the cost type as text
		/// and the cost count, then waits for the reply.
		/// </summary>
		private IEnumerator _Exchange(ExchangeShopItemDto data)
		{
			ExchangeFinishApi api = new ExchangeFinishApi();
			api.AddPostParameter<ow<int, int, string, int>>(new ow<int, int, string, int>(data.m_exchange_shop_id, 1, data.cost_type.ToString(), data.cost_count));
			// Set only by the callback; if the call fails, the coroutine ends quietly with no
			// refresh or alert.
			bool succeeded = false;
			yield return api.ConnectAndWait<ExchangeFinishDto>(delegate(bool suc, ExchangeFinishDto dto)
			{
				succeeded = suc;
			});
			if (!succeeded)
			{
				yield break;
			}
			// On success, the medal shop controller found in the scene refetches its data before
			// the completion alert is shown.
			UnityEngine.Object.FindObjectOfType<ShopUseMedalController>().GetAndRefresh(null);
			AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
			yield break;
		}
	}
}
