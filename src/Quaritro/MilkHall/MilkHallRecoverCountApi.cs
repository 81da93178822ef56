/*
 * Sets the API name to hakoniwa/recover_count for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallRecoverCountApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/recover_count";
    }
}
