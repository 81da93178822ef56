/*
 * Evolve/list response: numbers of the cards that can evolve, which the card list matches against
 * its own cards.
 */
using System.Collections.Generic;

namespace Quaritro.Card
{
    public class EvolveListDto : BaseDto
    {
        /// <summary>
        /// 進化可能なカードリスト
        /// </summary>
        public List<EvolveCard> card_list { get; set; }
    }

    public class EvolveCard
    {
        /// <summary>カード番号</summary>
        public int card_number { get; set; }
    }
}
