/*
 * Defines the data shapes for a quest play response and for a story response. QuestPlayDto nests
 * QuestInfo (quest settings and drop groups), StatusInfo (current progress), a WaveInfo list and
 * LastBonusInfo. Each WaveInfo lists SelectInfo choices, each made of a character and its bonuses.
 * WaveAddScore pairs the score gains for the card and npc character types.
 */
using System.Collections.Generic;

namespace Quaritro.Quest
{
    public class QuestPlayDto : BaseDto
    {
        public QuestInfo quest_info { get; set; }
        public int[] cleared_mission { get; set; }
        public StatusInfo status_info { get; set; }
        public List<WaveInfo> wave_list { get; set; }
        public LastBonusInfo last_bonus_info {get;set;}        
    }

    public class QuestInfo
    {
        public string background_file_name { get; set; }
        public int m_quest_building_id { get; set; }
        public List<int> talk_exp_list { get; set; }
        public WaveAddScore wave_add_score { get; set; }
        public string fever_rate { get; set; }
        public int fever_wave { get; set; }
        public List<QuestDropInfo> drop_list { get; set; }
    }

    public class QuestStoryDto : BaseDto
    {
        public StoryInfo story_info { get; set;}
    }
    
    public class StoryInfo {
        public string script_file_name { get; set; }
        public string name { get; set; }
        public string title { get; set; }
        public int story_number { get; set; }
        public string prefix { get; set; }
    }

    /// <summary>
    /// Player state during the quest: current wave, fever progress, experience totals, deck cards,
    /// encounter battles and active support item effects.
    /// </summary>
    public class StatusInfo
    {
        public int wave { get; set; }
        public int[] select_list { get; set; }
        public int fever_value { get; set; }
        public int fever_wave_rest { get; set; }
        public int talk_exp { get; set; }
        public int rank_exp { get; set; }
        public List<DeckCardInfo> card_list { get; set; }
        public List<Quaritro.Battle.FesEncountBattleInfo> battle_list { get; set; }
        public List<ActiveSupprotItem> active_effect { get; set; }
    }

    public class WaveInfo
    {
        public int wave { get; set; }
        public bool encount_battle_flag { get; set; }
        public List<SelectInfo> select_list {get;set;}
    }

    public class SelectInfo
    {
        public WaveCharaInfo character_info { get; set; }
        public List<BonusInfoDto> bonus_list {get;set;}
    }

    public class LastBonusInfo {
        /// <summary>
        /// Nested detail holding the bonus type, the effect comment and the file prefix that
        /// QuestPlayLastTurnController.RegisterInfo reads.
        /// </summary>
        public LastBonusInfoDetail last_bonus_info {get;set;}
        public int m_quest_last_bonus_id { get; set; }   
        public AddScoreInfo add_score_info {get;set;}        
        public List<Quaritro.Model.GiveBonus> bonus_list {get;set;}        
    }

    public class LastBonusInfoDetail {
        public int m_quest_last_bonus_id { get; set; }
        public LastBonusType type { get; set; }
        public string effect_comment { get; set; }
        public string effect_file_name { get; set; }
    }

    public class WaveCharaInfo
    {
        public int m_card_id { get; set; }
        public int m_chara_id { get; set; }
        public string comment { get; set; }
        public string voice_file_name { get; set; }
        public CharaType type { get; set; }
        public bool display_limit_break_flag { get; set; }
    }

    public class DeckCardInfo
    {
        public int m_card_id { get; set; }
        public int card_exp { get; set; }
        public bool display_limit_break_flag { get; set; }
    }

    public class AddScoreInfo 
    {
        public int fever_value { get; set; }
        public int talk_exp { get; set; }
        public int intimacy_exp { get; set; }
        public int rank_exp { get; set; }
        public int card_exp { get; set; }
    }
    
    public class WaveAddScore 
    {
        public AddScoreInfo card { get; set; }
        public AddScoreInfo npc { get; set; }

        /// <summary>
        /// Rebuilt on every read from the current card and npc values, so the map follows later
        /// changes to those properties. The backing field only keeps the last copy built.
        /// </summary>
        private Dictionary<CharaType, AddScoreInfo> _dicWaveAddscore;
        public Dictionary<CharaType, AddScoreInfo> dicWaveAddscore {
            get {
                _dicWaveAddscore = new Dictionary<CharaType, AddScoreInfo>{
                    { CharaType.card, card },
                    { CharaType.npc, npc}
                };

                return _dicWaveAddscore;
            }
        }
    }

    /// <summary>
    /// One drop group: its detail button image, its text color, and the item ids for which
    /// QuestPlayDropDetail creates labels, highest id first.
    /// </summary>
    public class QuestDropInfo
    {
        public string image_file_name { get; set; }
        public DropType type { get; set; }
        public string color { get; set; }
        public int[] item_id_list { get; set; }
    }

    public class ActiveSupprotItem
    {
        public int m_item_id { get; set; }
    }
}
