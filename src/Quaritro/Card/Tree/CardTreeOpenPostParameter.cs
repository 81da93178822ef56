/*
 * Request fields for opening a tree node for a card, with the gem choice sent as 1 for true and 0
 * for false.
 */
using Quaritro.Card.Tree;

namespace Quaritro.Card.Tree
{
    public class CardTreeOpenPostParameter
    {
        public CardTreeOpenPostParameter(int cardNumber, int nodeId, bool gemUse)
        {
            card_number = cardNumber;
            node_id = nodeId;
            gem_use = gemUse ? 1 : 0;
        }
        public int card_number { get; set; }
        public int node_id { get; set; }
        public int gem_use { get; set; }
    }
}
