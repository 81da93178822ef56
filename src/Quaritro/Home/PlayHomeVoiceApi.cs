/*
 * Endpoint name for the chara/play_home_voice request, with no parameters.
 */
using Quaritro;

namespace Quaritro.Home
{
    public class PlayHomeVoiceApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "chara/play_home_voice"; }
        }
    }
}
