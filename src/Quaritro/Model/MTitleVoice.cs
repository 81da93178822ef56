/*
 * Title voice row pairing a character id with a voice id; MVoice is a plain property that stays
 * null until something assigns it.
 */
using Quaritro.Chara;
using MessagePack;

namespace Quaritro.Model
{
	public class MTitleVoice
    {
        public int m_title_voice_id { get; set; }
        public int m_chara_id { get; set; }
        public int m_voice_id { get; set; }

        public MVoice MVoice { get; set; }

	}
}
