/*
 * BGM master record: id, audio and thumbnail file names, display description, and play length as
 * text shown after the elapsed time.
 */
using UnityEngine;

namespace Quaritro.CharaDressUp.BGM
{
    /// <summary>
    /// BGM
    /// </summary>
    public class MBgm
    {
        public int m_bgm_id { get; set; }
        public string bgm_file_name { get; set; }
        public string image_file_name { get; set; }
        public string description { get; set; }
        public string play_length { get; set; }
    }
}
