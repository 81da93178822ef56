/*
 * Declares the API request whose endpoint name is "exchange/list". Request handling comes from
 * AbstractApi.
 */
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Shop
{
    public class ShopExchangeListApi : AbstractApi
    {
        public override string ApiName
        {
            get
            {
                return "exchange/list";
            }
        }
    }
}
