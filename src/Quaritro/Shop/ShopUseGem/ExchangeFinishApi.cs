/*
 * Names the exchange/finish endpoint, and callers add the post parameters themselves.
 */
namespace Quaritro.Shop.ShopUseGem
{
    public class ExchangeFinishApi : AbstractApi
    {
        public ExchangeFinishApi()
        {
        }

        public override string ApiName
        {
            get
            {
                return "exchange/finish";
            }
        }
    }
}
