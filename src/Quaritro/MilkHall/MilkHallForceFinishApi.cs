/*
 * Sets the API name to hakoniwa/finish_force for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallForceFinishApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/finish_force";
    }
}
