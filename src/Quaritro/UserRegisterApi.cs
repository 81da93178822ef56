/*
 * Declares the player creation endpoint name, player/create.
 */
namespace Quaritro
{
    public class UserRegisterApi : AbstractApi
    {
        public override string ApiName { get { return "player/create"; } }
    }
}
