/*
 * Revival fes row: the original fes it revives, the appeal card list as one string, the play cost
 * as type, id and count, an hour limit and an optional date window.
 */
using System;
using MessagePack;

namespace Quaritro.Model
{
	public class MRevivalFes
    {
        public int m_revival_fes_id { get; set; }
        public int original_m_fes_id { get; set; }
        public string appeal_m_card_id_list { get; set; }
        public string name { get; set; }
        public string story_line { get; set; }
        public string cost_type { get; set; }
        public int cost_id { get; set; }
        public int cost_count { get; set; }
        public int play_limit_hour { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
	}
}
