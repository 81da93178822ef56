/*
 * A fes point bonus row. Both write-only id setters store into fes_point_bonus_id, so normal and
 * revival rows fill the same field. is_revival is true only when m_revival_fes_id is positive.
 */
namespace Quaritro.Model {
    public class FesPointBonus : GiveBonus {
        public int fes_point_bonus_id { get; set; }
        public int m_fes_point_bonus_id { set { fes_point_bonus_id = value; } }
        public int m_revival_fes_point_bonus_id { set { fes_point_bonus_id = value; } }
        public int m_fes_id { get; set; }
        public int m_revival_fes_id { get; set; }
        public int need_point { get; set; }
        public bool loop_flag { get; set; }
        public bool bonus_finish_flag { get; set; }

        public bool is_revival {
            get { return m_revival_fes_id > 0; }
        }
    }
}
