/*
 * Sets the API name to hakoniwa/play for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallStartApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/play";
    }
}
