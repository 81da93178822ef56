/*
 * One parsed script line: character id, face id, message and an optional voice file name.
 */
namespace Quaritro.MilkHall
{
    public class TalkSequenceData
    {
        public int m_chara_id;
        public int face_id;
        public string message;
        public string voice_file_name;
    }
}
