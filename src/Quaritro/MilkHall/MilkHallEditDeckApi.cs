/*
 * Sets the API name to deck/organize for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallEditDeckApi : AbstractApi
    {
        public override string ApiName => "deck/organize";
    }
}
