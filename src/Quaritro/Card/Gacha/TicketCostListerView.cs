/*
 * Lists ticket cost rows through the layout lister, and defines the per-row data shared by both
 * gacha confirmation popups. Each row's ticket rarity is derived lazily from the master item's
 * effect value.
 */
using Quaritro.Model;
using UnityEngine;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card.Gacha
{
    public class TicketCostListerView : LayoutGroupItemLister<TicketCostListerCell, GachaItemUsePopupData>
    {
        /// <summary>
        /// Cells need no extra setup when created.
        /// </summary>
        protected override void OnCreateCell(TicketCostListerCell cell)
        {
        }
    }

    /// <summary>
    /// Balance and cost for one way of paying for a gacha draw; own minus need gives the balance
    /// after use.
    /// </summary>
    public class GachaItemUsePopupData
    {
        public int own_item_count { get; set; }
        public int need_item_count { get; set; }
        public int gacha_id { get; set; }
        public GachaCostType cost_type { get; set; }
        public int gacha_count { get; set; }
        public int item_id { get; set; }

        /// <summary>
        /// Caches the master item after the first ticket_rarity read so later reads skip the
        /// lookup.
        /// </summary>
        MItemData _item = null;
        public CardRarity ticket_rarity
        {
            get
            {
                if (_item != null)
                {
                    // The rarity is the item's effect plus 2, for example an effect of 1 gives the
                    // rarity whose value is 3.
                    return (CardRarity)_item.effect + 2;
                }
                _item = MasterDataRepository.item.FindOne(item_id);
                return (CardRarity)_item.effect + 2;
            }
        }
    }
}
