/*
 * Sets the API name to hakoniwa/talk_finish; TalkController posts m_script_id through it.
 */
namespace Quaritro.MilkHall
{
    public class MilkHallFinishTalkApi : AbstractApi
    {
        public override string ApiName => "hakoniwa/talk_finish";
    }
}
