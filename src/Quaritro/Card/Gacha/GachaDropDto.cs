/*
 * Plain data for one card obtained from a gacha draw: card, level, experience, skill level, limit
 * break and new flag.
 */
namespace Quaritro.Card.Gacha
{
    public class GachaDropDto
    {
        public int card_id { get; set; }
        public int card_level { get; set; }
        public int card_exp { get; set; }
        public int skill_level { get; set; }
        public int limit_break { get; set; }
        public bool new_flag { get; set; }
    }
}
