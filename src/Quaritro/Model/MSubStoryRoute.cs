/*
 * Sub-story route row linking a series, a character and a fes, with a condition_intimacy value and
 * an optional date window.
 */
using System;
using MessagePack;

namespace Quaritro.Model
{
	public class MSubStoryRoute
    {
        public int m_sub_story_route_id { get; set; }
        public int m_sub_story_series_id { get; set; }
        public string name { get; set; }
        public int m_chara_id { get; set; }
        public int m_fes_id { get; set; }
        public int condition_intimacy { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }

        public MSubStorySeries MSubStorySeries
        {
            get
            {
                // Both navigation properties here call MasterDataRepository on each read; nothing
                // is cached, so repeated access repeats the lookup.
                return MasterDataRepository.subStorySeries.FindOne(this.m_sub_story_series_id);
            }
        }

        public MChara MChara {
            get {
                return MasterDataRepository.chara.FindOne(this.m_chara_id);
            }
        }
	}
}
