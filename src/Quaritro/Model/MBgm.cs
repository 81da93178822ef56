/*
 * A BGM master row with its sound and image file names, a description, the play length as text and
 * a free flag.
 */
using UnityEngine;

namespace Quaritro.Model {
    public class MBgm {
        public int m_bgm_id { get; set; }
        public string bgm_file_name { get; set; }
        public string image_file_name { get; set; }
        public string description { get; set; }
        public string play_length { get; set; }
        public int free_flag { get; set; }
    }
}
