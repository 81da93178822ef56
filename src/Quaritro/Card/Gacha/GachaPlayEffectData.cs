/*
 * Holds a gacha theme series id, an item id and a play count. The item id defaults to 0 and the
 * play count to 1.
 */
namespace Quaritro.Card.Gacha
{
    public class GachaPlayEffectData
    {
        public int m_gacha_theme_series_id;
        public int m_item_id;
        public int play_count;

        public GachaPlayEffectData(int m_gacha_theme_series_id, int m_item_id = 0, int play_count = 1)
        {
            this.m_gacha_theme_series_id = m_gacha_theme_series_id;
            this.play_count = play_count;
            this.m_item_id = m_item_id;

        }
    }
}
