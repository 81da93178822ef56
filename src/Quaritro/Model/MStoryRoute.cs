/*
 * Story route row linking a story stage and a character, plus its name and condition_intimacy
 * value.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MStoryRoute
    {
        public int m_story_route_id { get; set; }
        public int m_story_stage_id { get; set; }
        public int m_chara_id { get; set; }
        public int condition_intimacy { get; set; }
        public string name { get; set; }
    }
}
