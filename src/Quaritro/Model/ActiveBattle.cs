/*
 * Holds a battle id and an optional end time for its limit.
 */
using System;

namespace Quaritro.Model {
    public class ActiveBattle {
        public DateTime? limit_end_date { get; set; }
        public int m_battle_id { get; set; }
    }
}
