/*
 * Response type for exchange/finish, with no fields beyond those of BaseDto.
 */
namespace Quaritro.Shop.ShopUseGem
{
    public class ExchangeFinishDto : BaseDto
    {
        public ExchangeFinishDto()
        {
        }
    }
}
