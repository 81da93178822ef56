/*
 * Quest master row that resolves its area stage, card and building from MasterDataRepository on
 * first access and caches each result in a private field. Each accessor works on its own, so
 * reading one never loads the others.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MQuest
    {
        public int m_quest_id { get; set; }
        public string quest_name { get; set; }
        public string slim_quest_name { get; set; }
        public string background_file_name { get; set; }
        public bool display_limit_break_flag { get; set; }
        public string card_comment { get; set; }
        public int m_card_id { get; set; }
        public int m_area_stage_id { get; set; }
        public int m_quest_building_id { get; set; }
        /// <summary>
        /// Held as one raw string; nothing here splits it into item ids.
        /// </summary>
        public string appeal_m_item_id_list { get; set; }

        private MAreaStage _mAreaStage = null;
        public MAreaStage MAreaStage
        {
            get
            {
                // Only a non-null result is kept, so if FindOne yields null the lookup runs again
                // on the next read.
                if (_mAreaStage == null)
                {
                    _mAreaStage = MasterDataRepository.areaStage.FindOne(m_area_stage_id);
                }
                return _mAreaStage;
            }
        }

        private MCard _mCard = null;
        public MCard MCard
        {
            get
            {
                if (_mCard == null)
                {
                    _mCard = MasterDataRepository.card.FindOne(m_card_id);
                }

                return _mCard;
            }
        }

        private MQuestBuilding _mQuestBuilding = null;
        public MQuestBuilding MQuestBuilding
        {
            get
            {
                if (_mQuestBuilding == null)
                {
                    _mQuestBuilding = MasterDataRepository.questBuilding.FindOne(m_quest_building_id);
                }

                return _mQuestBuilding;
            }
        }

	}
}
