/*
 * Plain data holder for one m_mission_group row: names, card and character display text, artwork
 * file names and an optional start/end date window.
 */
using System;
using MessagePack;

namespace Quaritro.Model
{
    public class MMissionGroup
    {
        // テーブルのカラム
        public int m_mission_group_id { get; set; }
        public String name { get; set; }
        public String short_name { get; set; }
        public int m_card_id { get; set; }
        public Boolean display_limit_break_flag { get; set; }
        public String chara_name { get; set; }
        public String comment { get; set; }
        public String background_file_name { get; set; }
        public string image_file_name { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
        /// <summary>
        /// Held as a plain string rather than as DisplayType, which names a single value, beginner.
        /// </summary>
        public String display_type { get; set; }
        public enum DisplayType {
            beginner
        };
	}
}
