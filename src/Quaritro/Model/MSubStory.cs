/*
 * Sub-story episode row. Unlike MStory, its route_finish_flag is an int, and it adds use_key_flag
 * and a condition_description.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MSubStory
    {
        public int m_sub_story_id { get; set; }
        public int m_sub_story_route_id { get; set; }
        public int story_number { get; set; }
        public string name { get; set; }
        public string title { get; set; }
        public string script_file_name { get; set; }
        public int use_key_flag { get; set; }
        public int route_finish_flag { get; set; }
        public string condition_description { get; set; }
        public bool full_voice_flag { get; set; }

        public MSubStoryRoute MSubStoryRoute
        {
            get
            {
                // Not cached: every read of this property calls FindOne again.
                return MasterDataRepository.subStoryRoute.FindOne(this.m_sub_story_route_id);
            }
        }

    }
}
