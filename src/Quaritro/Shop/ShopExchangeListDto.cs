/*
 * Response body of the exchange list request, holding a single exchange shop group in shop.
 */
namespace Quaritro.Shop
{
    public class ShopExchangeListDto : BaseDto
    {
        public ShopExchangeItemDto shop { get; set; }
    }
}
