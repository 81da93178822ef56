/*
 * Empty response model for the play-home-voice request.
 */
namespace Quaritro.Home
{
    public class PlayHomeVoiceDto : BaseDto
    {
    }
}
