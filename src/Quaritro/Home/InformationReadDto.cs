/*
 * Empty response model for the information/read request.
 */
namespace Quaritro.Home
{
    public class InformationReadDto : BaseDto
    {
    }
}
