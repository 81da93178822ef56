/*
 * Quest building row: main and sub type names plus flags for standing object, sidewalk, and common
 * ground or sky.
 */
using MessagePack;

namespace Quaritro.Model
{
	public class MQuestBuilding
    {
        public int m_quest_building_id { get; set; }
        public string main_type_name { get; set; }
        public string sub_type_name { get; set; }
        public bool stand_object_flag { get; set; }
        public bool sidewalk_flag { get; set; }
        public bool common_ground_flag { get; set; }
        public bool common_sky_flag { get; set; }
	}
}
