/*
 * Sub-story series row with a name and a SeriesType.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MSubStorySeries
    {
        public int m_sub_story_series_id { get; set; }
        public string name { get; set; }
        public SeriesType series_type { get; set; }
	}
}
