/*
 * Holds the values a quest play scene starts with: the chosen quest place, the deck number, the
 * support items and a flag for showing encounter battles. postParam is built lazily from
 * questPlace and deckNumber on its first read unless a value was assigned, so questPlace must be
 * set before that read.
 */
using System.Collections.Generic;
using Quaritro.Quest;
using RALDATOR.UI;

namespace Quaritro.Quest.Main
{
    public class QuestPlaySceneParam
    {
        public QuestPlayPostParameter postParam
        {
            get
            {
                if (_postParam == null)
                {
                    // Built once and then cached, so later changes to questPlace or deckNumber do
                    // not reach a value that has already been built.
                    _postParam = new QuestPlayPostParameter()
                        {
                            m_area_id = questPlace.area.m_area_id,
                            area_category = questPlace.area.MArea.area_category.ToString(),
                            m_quest_id = questPlace.m_quest_id,
                            stage_type = questPlace.MQuest.MAreaStage.stage_type.ToString(),
                            deck_number = deckNumber,
                            stamina_m_item_id = questPlace.stamina_m_item_id,
                            stamina_cost = questPlace.stamina_cost
                        };
                }
                return _postParam;
            }
            set
            {
                _postParam = value;
            }
        }
        QuestPlayPostParameter _postParam;
        public QuestPlace questPlace { get; set; }
        public int deckNumber { get; set; }
        public bool isUndisplayEncountBattle { get; set; }
        public List<int> supportItemList { get; set; }

        public QuestPlaySceneParam()
        {
        }
    }
}
