/*
 * Response shapes for quest info: fever and stamina settings in QuestPlayInfo, plus deck data and
 * a support item list.
 */
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Quest
{
    public class QuestInfoDto : BaseDto
    {
        public QuestPlayInfo quest_info { get; set; }
        public Card.DeckEdit.QuestDeckEdit.QuestDeckListDto deck_info { get; set; }
        public List<SupportItem> support_item_info { get; set; }
    }

    public class QuestPlayInfo
    {
        public int fever_value { get; set; }
        public int fever_wave_rest { get; set; }
        public int stamina_m_item_id { get; set; }
        public int stamina_cost { get; set; }
        public List<AreaCostData> display_cost_list { get; set; }
        public PopupBody less_stamina_popup { get; set; }
    }
}
