/*
 * Plain data for one gacha: its ids and the item type and count each play costs.
 */
namespace Quaritro.Card.Gacha
{
    public class GachaDto
    {
        public int m_gacha_id { get; set; }
        public int m_gacha_series_id { get; set; }
        public GachaCostType cost_type { get; set; }
        public int cost_item_id { get; set; }
        public int cost_item_count { get; set; }
    }
}
