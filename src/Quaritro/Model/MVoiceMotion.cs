/*
 * Row mapping a voice id and a costume id to a motion_file_name.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MVoiceMotion
    {
        public int m_voice_motion_id { get; set; }
        public int m_voice_id { get; set; }
        public int m_costume_id { get; set; }
        public string motion_file_name { get; set; }
	}
}
