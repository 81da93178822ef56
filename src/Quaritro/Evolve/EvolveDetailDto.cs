/*
 * Reply of evolve/detail: the card before and after evolving, what the evolve costs, and whether
 * the server allows it.
 */
using Quaritro.Card;
using System.Collections.Generic;

namespace Quaritro.Evolve
{
    /// <summary>
    /// cost_info mixes one point cost with item costs; the detail screen and the effect split them
    /// by master item type.
    /// </summary>
    public class EvolveDetailDto : BaseDto
    {
        /// <summary>カード情報</summary>
        public CardSummaryDto card_info { get; set; }

        /// <summary>進化後のカード情報</summary>
        public CardSummaryDto evolved_card_info { get; set; }

        /// <summary>進化に必要な消費素材のリスト</summary>
        public List<EvolveCost> cost_info { get; set; }

        /// <summary>指定の進化カードを進化できるか 進化に必要なアイテムが無いとfalse</summary>
        public bool is_enable_evolve { get; set; }
    }

    /// <summary>
    /// 進化選択画面のカード情報1行.
    /// </summary>
    public class EvolveCost
    {
        /// <summary>消費対象のアイテム種別</summary>
        public CostType cost_type { get; set; }

        /// <summary>必要なアイテムのID</summary>
        public int cost_id { get; set; }

        /// <summary>必要数</summary>
        public int cost_count { get; set; }
    }
}
