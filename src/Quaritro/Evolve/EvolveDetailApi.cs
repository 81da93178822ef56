/*
 * Binds the evolve/detail endpoint, which the detail screen posts with a card number.
 */
namespace Quaritro.Evolve
{
    public class EvolveDetailApi : AbstractApi
    {
        public override string ApiName => "evolve/detail";
    }
}
