/*
 * Holds the shop's data shapes and two pieces of behaviour: a tab bar built from the list data,
 * and a coroutine that completes purchases the store plugin still reports as purchased.
 * ShopListTabController clones one template tab per ShopDisplayType value and reports the selected
 * type through a callback, once at setup and again on each switch.
 * ShopPaymentChecker.CheckPurchased drives the purchase flow in stages. It first asks
 * SolteDor.VCPurchase which product ids are purchased, then confirms with the user. Next it
 * finishes each product one after another through ProcessFinishPurchase, and finally shows a
 * success or failure alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Quaritro.Common;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Shop
{
	public class ShopItemDetail
	{
		public string give_type { get; set; }

		public int give_id { get; set; }

		public int give_count { get; set; }
	}

	public class ShopStatusDto
	{
		public bool is_regist_birthday { get; set; }

		public int monthly_payment_limit { get; set; }

		public int monthly_payment { get; set; }

		public int card_count { get; set; }
	}

	public class ShopExchangeItemDto
	{
		public DateTime? limit_end_date { get; set; }

		public string tab_name { get; set; }

		public string title_comment { get; set; }

		public List<CostItem> cost_item_list { get; set; }

		public List<ExchangeShopItemDto> item_list { get; set; }

		public string banner_file_name { get; set; }

		public int m_exchange_shop_group_id { get; set; }
	}

	public class CostItem
	{
		public CostType cost_type { get; set; }

		public int cost_id { get; set; }
	}

	/// <summary>
	/// Both values are fixed at construction; UseMedalType stays null unless the caller passes one.
	/// </summary>
	public class ShopListSceneParams
	{
		public ShopDisplayType DisplayType { get; private set; }
		public ShopUseMedal.TabType? UseMedalType { get; private set; }

		public ShopListSceneParams(ShopDisplayType type, ShopUseMedal.TabType? useMedalType = null)
		{
			DisplayType = type;
			UseMedalType = useMedalType;
		}
	}

	public class ShopListTabController : MonoBehaviour
	{
		[SerializeField]
		private GameObject TabObject;

		/// <summary>
		/// Skips exchange_item when dto.shop.exchange_item is null and events when dto.shop.events
		/// is null, so those tabs are never created.
		/// </summary>
		public void Initialize(ShopDisplayType initialShopType, Action<ShopDisplayType> callback, ShopListDto dto)
		{
			foreach (ShopDisplayType buttonType in Enum.GetValues(typeof(ShopDisplayType)))
			{
				var is_no_items = (buttonType == ShopDisplayType.exchange_item && dto.shop.exchange_item == null);
				var is_no_events = (buttonType == ShopDisplayType.events && dto.shop.events == null);
				if (is_no_items || is_no_events)
				{
					continue;
				}

				var shopTab = GameObject.Instantiate(TabObject, TabObject.transform.parent) as GameObject;
				// Each tab needs at least two Text children: index 0 is the label shown while
				// selected and index 1 the label shown while not selected.
				var labelList = shopTab.GetComponentsInChildren<Text>();
				labelList[0].text = Tks.ExternalText.ExternalTextController.Instance.GetText($"shop_list_tab_{buttonType}");
				labelList[1].text = Tks.ExternalText.ExternalTextController.Instance.GetText($"shop_list_tab_{buttonType}");
				labelList[0].gameObject.SetActive(buttonType == initialShopType);
				labelList[1].gameObject.SetActive(buttonType != initialShopType);

				var toggle = shopTab.GetComponent<Toggle>();
				toggle.interactable = !toggle.isOn;
				labelList[1].color = toggle.interactable ? labelList[1].color : Color.white;
				toggle.isOn = buttonType == initialShopType;
				// The listener below captures this per-tab copy, so each tab reports its own
				// display type.
				var _displayType = buttonType;
				// A tab that turns on becomes non-interactable, so clicking it again cannot switch
				// it off. The callback fires only on the turn-on change, not when a tab turns off.
				toggle.onValueChanged.AddListener((isOn) =>
				{
					toggle.interactable = !toggle.isOn;
					labelList[0].gameObject.SetActive(isOn);
					labelList[1].gameObject.SetActive(!isOn);
					if (isOn && callback != null)
					{
						callback(_displayType);
					}
				});
				shopTab.SetActive(true);

				// Server-supplied names are looked up by the enum name (e.g. "events") and replace
				// the external text on both labels.
				if (dto.shop_info != null && dto.shop_info.tab_name != null && dto.shop_info.tab_name.ContainsKey(buttonType.ToString()))
				{
					labelList[0].text = dto.shop_info.tab_name[buttonType.ToString()];
					labelList[1].text = dto.shop_info.tab_name[buttonType.ToString()];
				}
			}
			// Only the clones stay visible; the template is hidden once every clone exists.
			TabObject.SetActive(false);
			// Reports the initial type so the caller can draw its content without waiting for a
			// click.
			callback(initialShopType);
		}
	}

	public static class ShopPaymentChecker
	{
		public static System.Collections.IEnumerator CheckPurchased(List<string> checkIdList)
		{
			List<string> purchasedList = null;
			// Only a plugin result of -1 is treated as success; any other value leaves
			// purchasedList null, so the check below ends the coroutine.
			yield return SolteDor.VCPurchase.Instance.CheckPurchased(checkIdList, (pluginResult, purchased) => {
				if (pluginResult != -1) return;

				foreach (var purchasedProductId in checkIdList)
				{
					// Expects the result table to hold an entry for every id in checkIdList, each
					// holding a bool.
					bool isPurchased = (bool)purchased[purchasedProductId];
					if (isPurchased)
					{
						if (purchasedList == null) purchasedList = new List<string>();
						purchasedList.Add(purchasedProductId);
					}
				}
			});

			// 未処理の課金がなければ処理終了
			if (purchasedList == null || purchasedList.Count == 0) yield break;

			// 復元を確認
			bool popupClosed = false;
			RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
				Tks.ExternalText.ExternalTextController.Instance.GetText("confirm_popup_title"),
				Tks.ExternalText.ExternalTextController.Instance.GetText("purchase_confirm_resume_purchase"),
				() => popupClosed = true
			);
			yield return new WaitUntil(() => popupClosed);

			// 処理開始
			bool succeeded = true;
			RALDATOR.UpperView.LoadingViewManager.Show(RALDATOR.UpperView.LoadingType.Default);
			foreach (var productId in purchasedList)
			{
				bool? result = null;
				// The nullable result means "not reported yet": the loop waits for each product
				// before starting the next. It stops at the first product that reports false, so
				// later products are not processed.
				Observable.FromCoroutine(() => ProcessFinishPurchase(productId, res => result = res)).Subscribe();
				yield return new WaitWhile(() => result == null);
				if (!result.Value)
				{
					RALDATOR.UpperView.LoadingViewManager.Hide(RALDATOR.UpperView.LoadingType.Default);
					succeeded = false;
					break;
				}
			}
			RALDATOR.UpperView.LoadingViewManager.Hide(RALDATOR.UpperView.LoadingType.Default);

			// 復元メッセージ表示
			popupClosed = false;
			if (succeeded)
			{
				RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
					Tks.ExternalText.ExternalTextController.Instance.GetText("confirm_popup_title"),
					Tks.ExternalText.ExternalTextController.Instance.GetText("purchase_finish_resume_purchase"),
					() => popupClosed = true
				);
			}
			else
			{
				RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
					Tks.ExternalText.ExternalTextController.Instance.GetText("confirm_popup_title"),
					Tks.ExternalText.ExternalTextController.Instance.GetText("purchase_failed_resume_purchase"),
					() => {
						popupClosed = true;
						// After a failed restore, closing the alert also sends the player back to
						// the Home scene.
						RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.Home, null, RALDATOR.UpperView.TransitionType.BgChange);
					}
				);
			}
			yield return new WaitUntil(() => popupClosed);

		}

		/// <summary>
		/// Reports false after handing a plugin error (result other than -1) or a non-NORMAL API
		/// result to PurchaseErrorUtility. Otherwise it starts the token request and reports true
		/// at once, without waiting for that request to answer.
		/// </summary>
		private static System.Collections.IEnumerator ProcessFinishPurchase(string productId, Action<bool> callback)
		{
			yield return SolteDor.VCPurchase.Instance.StartPurchase(productId, true, null, (pluginResult, apiResult, respInfo) => {
				// プラグイン処理エラー時
				if (pluginResult != -1)
				{
					PurchaseErrorUtility.HandlePurchasePluginError(pluginResult);
					if (callback != null) callback(false);
					return;
				}
				
				// API接続エラー時
				if (apiResult != SolteDor.VCPurchase.PURCHASE_API_RESULT.NORMAL)
				{
					PurchaseErrorUtility.HandlePurchaseApiError(apiResult);
					if (callback != null) callback(false);
					return;
				}

				// Adjust計測
				if (!string.IsNullOrEmpty(productId))
				{
					var api = new Quaritro.Adjust.AdjustTokenApi(productId);
					api.Connect<Quaritro.Adjust.AdjustTokenDto> ((success, dto) => {
						if (!success)
						{
							// トークン取得失敗
							return;
						}
						// PlayerPrefs is stored locally, so the first-purchase event is sent once
						// per local preference store, not per account.
						if (!PlayerPrefs.HasKey("first_purchase"))
						{
							AdjustSettings.TrackEventFirstPurchase();
							PlayerPrefs.SetInt("first_purchase", 1);
						}

						// The purchase amount is sent only when the server returned a non-empty
						// token.
						if (!string.IsNullOrEmpty(dto.purchase_token_info.adjust_token))
						{
							AdjustSettings.AdjustStandardPurchaseSend(
								dto.purchase_token_info.adjust_token,
								dto.purchase_token_info.price.ToString()
							);
							AdjustSettings.TrackEventPurchase();
						}
					});
				}

				// 処理終了
				if (callback != null) callback(true);
			});
		}
	}
}
