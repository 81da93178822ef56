/*
 * Sets the API name to hakoniwa/info for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallDeckListApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/info";
    }
}
