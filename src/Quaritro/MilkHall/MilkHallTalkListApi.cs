/*
 * Sets the API name to hakoniwa/talk_list for the AbstractApi base.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallTalkListApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/talk_list";
    }
}
