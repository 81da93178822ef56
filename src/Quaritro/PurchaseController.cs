/*
 * Runs a consumable purchase in two steps. First it registers the price and payment with the
 * server through PurchaseStartApi. If that succeeds, it starts the VCPurchase store purchase as a
 * coroutine on this component. The callback gets false when the plugin or the purchase API reports
 * an error, and true only when both checks pass.
 */
using System;
using UnityEngine;
using SolteDor;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro
{
	public class PurchaseController: MonoBehaviour
	{
		public void PurchaseConsumerableItem(string productId, int priceId, int paymentId, Action<bool> callback)
		{
			IApi purchaseRequestApi = new PurchaseStartApi(priceId, paymentId);
			purchaseRequestApi.Connect<BaseDto>((succeeded, response) =>
			{
				if (!succeeded)
				{
					// If the server start fails, the method returns without calling the callback.
					return;
				}

				StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, null, (pluginResult, apiResult, respInfo) =>
				{
					// Any plugin result other than -1 goes to the plugin error handler and reports
					// false before the API result is checked.
					if (pluginResult != -1)
					{
						PurchaseErrorUtility.HandlePurchasePluginError(pluginResult);
						callback?.Invoke(false);
						return;
					}

					if (apiResult != VCPurchase.PURCHASE_API_RESULT.NORMAL)
					{
						PurchaseErrorUtility.HandlePurchaseApiError(apiResult);
						callback?.Invoke(false);
						return;
					}
					callback?.Invoke(true);
				}));
			});
		}
	}
}
