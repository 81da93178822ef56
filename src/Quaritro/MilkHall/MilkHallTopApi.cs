/*
 * Sets the API name to hakoniwa/home and keeps the base class's dummy JSON file name.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallTopApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/home";
        public override string DummyJsonFileName => base.DummyJsonFileName;
    }
}
