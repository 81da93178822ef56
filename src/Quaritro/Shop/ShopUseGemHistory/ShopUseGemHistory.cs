/*
 * Loads the player's gem exchange history from the "shop/gem_exchange_history" API when the popup
 * wakes. It then hands the records to a layout-group lister that draws one ItemCell per record. An
 * optional panel marks an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UpperView;
using RALDATOR.UI;
using Tks.ExternalText;

namespace Quaritro.Shop.ShopUseGemHistory
{
	public class ShopGemExchangeHistoryApi : AbstractApi
	{
		public override string ApiName => "shop/gem_exchange_history";
	}
	public class ShopGemExchangeHistoryDto : BaseDto
	{
		public class ExchangeHistory
		{
			public string exchange_type {get; set;}
			public int exchange_purchase_gem_count {get; set;}
			public int exchange_handout_gem_count {get; set;}
			public DateTime exchange_date {get; set;}
		}
		public List<ExchangeHistory> gem_exchange_history_list {get; set;}

	}

	public class ItemCell : ItemListerCell<ShopGemExchangeHistoryDto.ExchangeHistory>
	{
		[SerializeField] private Text _exchangeDateText;
		[SerializeField] private Text _exchangeTypeText;
		[SerializeField] private Text _payedGemCountText;
		[SerializeField] private Text _freeGemCountText;
		protected override IEnumerator DrawData(ShopGemExchangeHistoryDto.ExchangeHistory data)
		{
			// The "/" in the format is the culture's date separator, so the output can differ by
			// device locale.
			_exchangeDateText.text = data.exchange_date.ToString("yyyy/MM/dd");
			_exchangeTypeText.text = data.exchange_type;
			// Counts are shown as the number followed by the literal counter suffix, e.g. 120
			// becomes "120個".
			_payedGemCountText.text = data.exchange_purchase_gem_count + "個";
			_freeGemCountText.text = data.exchange_handout_gem_count + "個";
			yield break;
		}
	}
	public class ItemListerView : LayoutGroupItemLister<ItemCell, ShopGemExchangeHistoryDto.ExchangeHistory>
	{
		[SerializeField] private GameObject pnListIsEmpty;

		protected override void OnCreateCell(ItemCell cell) {}

		public override void SetItemList(List<ShopGemExchangeHistoryDto.ExchangeHistory> dataList)
		{
			base.SetItemList(dataList);
			// The empty-state panel is optional; when assigned, it is shown only for a zero-length
			// list.
			if (pnListIsEmpty)
			{
				pnListIsEmpty.SetActive(dataList.Count == 0);
			}
		}
	}
	public class ShopUseGemHistoryPopup : PopupBase
	{
		[SerializeField] private ItemListerView _itemListerView;
		[SerializeField] private Button _closeButton;
		private List<ShopGemExchangeHistoryDto.ExchangeHistory> _items = new List<ShopGemExchangeHistoryDto.ExchangeHistory>();
		private void Awake()
		{
			StartCoroutine(_Awake());
		}
		private IEnumerator _Awake()
		{
			// The close listener is registered before the request so the popup can still be closed
			// when the request fails.
			_closeButton.onClick.AddListener(() =>
				{
					HideAndDestroySelf();
				});
			ShopGemExchangeHistoryDto Dto = null;
			bool succeeded = false;
			yield return new ShopGemExchangeHistoryApi().ConnectAndWait<ShopGemExchangeHistoryDto>((suc, dto) => {
				succeeded = suc; Dto = dto;
			});
			// On failure the list is left unset and the lister shows nothing.
			if (!succeeded)yield break;

			_items = Dto.gem_exchange_history_list;
			_itemListerView.SetItemList(_items);
		}

		/// <summary>
		/// Routes the back key through the close button, so both paths end in HideAndDestroySelf.
		/// </summary>
		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (this._closeButton != null)
			{
				this._closeButton.onClick.Invoke();
			}
		}
	}

}
