/*
 * Binds the evolve/list endpoint name onto the shared AbstractApi connection logic.
 */
namespace Quaritro.Card
{
    public class EvolveListApi : AbstractApi
    {
        public override string ApiName => "evolve/list";
    }
}
