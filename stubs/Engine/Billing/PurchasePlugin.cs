// Stand-in for the billing plug-in (PurchasePlugin and the VCPurchase front the game calls): there is no store, so nothing is ever
// paid: a purchase is refused as not allowed and no earlier purchase is pending.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
    public static class PurchasePlugin
    {
        // Connecting to the store: there is none, so nothing is set up or restored.
        public static void CallPluginInitPurchase(bool isCheckLocalData)
        {
        }
    }

    public class VCPurchase
    {
        // The plug-in's result code for success; any other value is an error code.
        const int PluginSuccess = -1;
        // The plug-in's "payment not allowed" error code.
        const int PluginPaymentNotAllowed = 5;

        public enum PURCHASE_API_RESULT
        {
            NORMAL,
            SUB_NORMAL,
            ERROR_CORE,
            ERROR_RECEIPT,
        }

        public static VCPurchase Instance { get; } = new VCPurchase();

        // Answers whether each product was paid for but not yet finished: none was.
        public IEnumerator CheckPurchased(List<string> productIds, Action<int, Dictionary<string, object>> callback)
        {
            var purchased = new Dictionary<string, object>();
            if (productIds != null)
            {
                foreach (var id in productIds)
                {
                    purchased[id] = false;
                }
            }
            callback?.Invoke(PluginSuccess, purchased);
            yield break;
        }

        // The store refuses the payment, so the server is never asked to verify a receipt.
        public IEnumerator StartPurchase(string productId, bool consume, Dictionary<string, object> postData,
            Action<int, PURCHASE_API_RESULT, object> callback)
        {
            callback?.Invoke(PluginPaymentNotAllowed, PURCHASE_API_RESULT.ERROR_CORE, null);
            yield break;
        }
    }
}
