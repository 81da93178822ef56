/*
 * Builds the server request that starts an Android purchase, posting the chosen price id and
 * payment id under fixed parameter names.
 */
using UnityEngine;

namespace Quaritro
{
	public class PurchaseStartApi : AbstractApi
	{
		public override string ApiName 
		{
			get
				{
					return "purchase/android_start";
				}
		}

		public PurchaseStartApi(int priceId, int paymentId) : base()
		{
			PostParameter.Add("m_price_id", priceId);
			PostParameter.Add("m_payment_id", paymentId);
		}
	}
}
