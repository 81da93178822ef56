/*
 * Binds the evolve/play endpoint, which the evolve animation scene posts to.
 */
namespace Quaritro.Card
{
    public class EvolvePlayApi : AbstractApi
    {
        public override string ApiName => "evolve/play";
    }
}
