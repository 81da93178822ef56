/*
 * Story episode row tying a script file, name and title to a route, with its story_number and
 * flags for route finish and full voice.
 */
using MessagePack;

namespace Quaritro.Model
{
	public class MStory
    {
        public int m_story_id { get; set; }
        public int m_story_route_id { get; set; }
        public string script_file_name { get; set; }
        public string name { get; set; }
        public string title { get; set; }
        public int story_number { get; set; }
        public bool route_finish_flag { get; set; }
        public bool full_voice_flag { get; set; }
	}
}
