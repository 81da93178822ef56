/*
 * Values for a wave play request, handed whole to QuestWavePlayApi's AddPostParameter.
 */
namespace Quaritro.Quest
{
    public class QuestWavePlayPostParameter
    {
        public int m_area_id{get;set;}
        public int m_quest_id{get;set;}
        public string stage_type{get;set;}
        public int wave{get;set;}
        public int select_branch{get;set;}
    }
}
