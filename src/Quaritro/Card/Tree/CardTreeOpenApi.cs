using Quaritro.Card.Tree;

namespace Quaritro.Card.Tree
{
    /// <summary>
    /// カード進化API
    /// </summary>
    public class CardTreeOpenApi : AbstractApi
    {
        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName { get { return "tree/open"; } }
    }
}
