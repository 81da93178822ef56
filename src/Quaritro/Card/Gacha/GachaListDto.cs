/*
 * Response model for the gacha list. gacha_list maps a series key, which GachaTopController
 * matches against GachaSeries names, to that key's series entries, and each series holds the gacha
 * entries that the draw buttons read.
 */
using System;
using System.Collections.Generic;

namespace Quaritro.Card.Gacha
{
    public class GachaListDto : BaseDto
    {
        public Dictionary<string, List<GachaSeriesDto>> gacha_list { get; set; }
    }

    public class GachaSeriesDto
    {
        public int m_gacha_series_id { get; set; }     
        public string name { get; set; }    
        /// <summary>
        /// GachaTopController shows the end date only when its year is below 9999.
        /// </summary>
        public DateTime end_date { get; set; }
        public long remaining_seconds { get; set; }
        public List<GachaDetailDto> gacha { get; set; }
    }

    public class GachaDetailDto
    {
        public int m_gacha_id { get; set; }       
        public string balloon_description { get; set; }
        public GachaCostType cost_type { get; set; }  
        public int cost_item_id { get; set; }
        public int cost_item_count { get; set; }  
        public int ssr_rate { get; set; } 
        public int sr_rate { get; set; }  
        public int r_rate { get; set; }   
        public int n_rate { get; set; }   
        public int drop_count { get; set; } 
        public int drop_count_settle { get; set; } 
        /// <summary>
        /// A positive daily_limit is shown in preference to total_limit.
        /// </summary>
        public int daily_limit { get; set; }  
        public int total_limit { get; set; }
        public bool is_enable { get; set; }
    }
}
