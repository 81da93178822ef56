/*
 * Story series row with a name and a condition_series_id.
 */
using MessagePack;

namespace Quaritro.Model
{
	public class MStorySeries
    {
        public int m_story_series_id { get; set; }
        public string name { get; set; }
        public int condition_series_id { get; set; }
	}
}
