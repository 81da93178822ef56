/*
 * Confirms discarding the chosen cards and shows the medal count before and after. Init stores the
 * caller's thumbnail objects, shrinks them, and wires the long-tap detail view and the yes and no
 * buttons. Yes runs CoDiscard, after an extra alert for high-rarity cards. On success this popup
 * closes and a result popup opens, and closing that calls the finish callback with true. No or
 * back closes with false and restores the list scale on the same shared objects the caller holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UpperView;

namespace Quaritro.CardDiscard
{
	public class CardDiscardConfirmPopup : PopupBase
	{
		/// <summary>
		/// Sums the sell price copied into each thumbnail; prices 100 and 250 give 350.
		/// </summary>
		public int MedalToGet
		{
			get
			{
				return this._cardsToDiscard.Sum((ThumbnailDrawData c) => c.price);
			}
		}

		public void Init(List<ThumbnailDrawData> cardsToDiscard, List<CardSummaryDto> allCards, Action<bool> finishCallback_)
		{
			this._cardsToDiscard = cardsToDiscard;
			// 0.74 matches DiscardConfirmMagnification, and the caller sees the change because
			// these are its own thumbnail objects.
			this._cardsToDiscard.ForEach(delegate(ThumbnailDrawData c)
			{
				c.scale = 0.74f;
			});
			this._finishCallback = finishCallback_;
			this.Refresh();
			// Listeners are cleared before adding so that calling Init again does not stack
			// duplicate handlers.
			this.vu4CardSelector.onLongTapItem.RemoveAllListeners();
			this.vu4CardSelector.onLongTapItem.AddListener(delegate(BigThumbnailItemController cell, ThumbnailDrawData data)
			{
				// Fetches the card's details first and opens the detail popup, passing the full
				// card list, only on success; a failed request does nothing.
				new CardDetailApi(data.card_number).Connect<CardDetailDto>(delegate(bool suc, CardDetailDto dto)
				{
					if (suc)
					{
						UpperViewManager.CreateAndShow<CardDetailController>(this.pfCardDetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Initialize(dto.card_detail, false, null, false, allCards, dto.is_enable_evolve);
					}
				});
			});
			this.pbYes.onClick.RemoveAllListeners();
			this.pbYes.onClick.AddListener(delegate()
			{
				// A rarity of SR or higher triggers an extra yes/no warning before the request.
				// Answering no leaves the popup open.
				if (this._cardsToDiscard.Count((ThumbnailDrawData c) => c.rarity >= CardRarity.SR) > 0)
				{
					AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("card_discard_sr_confirm"), SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"), SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"), delegate(bool isYes)
					{
						if (isYes)
						{
							base.StartCoroutine(this.CoDiscard());
						}
					}, UpperViewLayer.Alert, AlertManager.SizeType.Small, true);
				}
				else
				{
					base.StartCoroutine(this.CoDiscard());
				}
			});
			this.pbNo.onClick.RemoveAllListeners();
			this.pbNo.onClick.AddListener(delegate()
			{
				this.HideAndDestroySelf(delegate
				{
					this._finishCallback(false);
					// Restores 0.82, the DiscardListMagnification value, after the callback has
					// run.
					this._cardsToDiscard.ForEach(delegate(ThumbnailDrawData c)
					{
						c.scale = 0.82f;
					});
				});
			});
			// Scrolls the list to the top after a tenth of a second; AddTo disposes the timer with
			// this component.
			Observable.Timer(TimeSpan.FromSeconds(0.10000000149011612)).Subscribe(delegate(long _)
			{
				this._scrollRect.verticalNormalizedPosition = 1f;
			}).AddTo(this);
		}

		public void Refresh()
		{
			this.vu4CardSelector.SetItemList(this._cardsToDiscard);
			this.lbMedalBefore.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.medal_count);
			this.lbMedalAfter.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.medal_count + this.MedalToGet);
		}

		private IEnumerator CoDiscard()
		{
			CardDiscardApi api = new CardDiscardApi((from c in this._cardsToDiscard
			select c.card_number).ToList<int>());
			bool flag = false;
			CardDiscardDto dto = null;
			// The callback stores the result in captured locals, and the coroutine resumes only
			// after the request completes.
			yield return api.ConnectAndWait<CardDiscardDto>(delegate(bool suc, CardDiscardDto dto_)
			{
				flag = suc;
				dto = dto_;
			});
			// On failure nothing happens here, so the popup stays open and the cards stay
			// selected.
			if (flag)
			{
				this.HideAndDestroySelf(delegate
				{
					UpperViewManager.CreateAndShow<CardDiscardResultPopup>(this.pfCardDiscardResultPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true).Init(delegate
					{
						if (this._finishCallback != null)
						{
							this._finishCallback(true);
						}
					});
				});
			}
			yield break;
		}

		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			// Routes the back key through the No handler so it does the same close, callback and
			// scale reset.
			if (this.pbNo != null)
			{
				this.pbNo.onClick.Invoke();
			}
		}

		[Header("Prefab")]
		[SerializeField]
		private CardDiscardResultPopup pfCardDiscardResultPopup;

		[SerializeField]
		private CardDetailController pfCardDetailPopup;

		[Header("V-U4")]
		[SerializeField]
		private CardListSelectorView vu4CardSelector;

		[Header("Button")]
		[SerializeField]
		private Button pbYes;

		[SerializeField]
		private Button pbNo;

		[Header("Label")]
		[SerializeField]
		private Text lbMedalBefore;

		[SerializeField]
		private Text lbMedalAfter;

		[SerializeField]
		private ScrollRect _scrollRect;

		private List<ThumbnailDrawData> _cardsToDiscard = new List<ThumbnailDrawData>();

		private Action<bool> _finishCallback;
	}
}
