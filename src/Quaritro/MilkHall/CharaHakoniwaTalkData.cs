/*
 * Holds one talk entry: script id, read flag, name and character id.
 */
namespace Quaritro.MilkHall
{
    public class CharaHakoniwaTalkData
    {
        public int m_hakoniwa_script_id;
        public bool read_flag;
        public string name;
        public int m_chara_id;
    }
}
