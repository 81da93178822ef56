/*
 * A quest entry in an area stage, implementing IPlace alongside BattlePlace. Deserialized fields
 * carry progress: clear count, talk, cleared missions and playability. MQuest, MQuestMissions and
 * complete_bonus each fetch from MasterDataRepository by m_quest_id on first read and keep the
 * result. The display getters pass through MQuest, so a master row for m_quest_id has to exist.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Model;

namespace Quaritro.Quest
{
	public class QuestPlace : IPlace
	{
		public ActivateItemInfo            activate_item_info    { get; set; }
		public List<DisplayItemInfo>       display_item_list     { get; set; }

		//..装飾シーン用.
		public bool                        select_flag           { get; set; }
		public UAreaStage                  area                  { get; set; }



		#region クラス固有の情報のゲッター
		public string bg_file_name    { get { return MQuest.background_file_name; } }
		public string stage_name      { get { return MQuest.slim_quest_name; } }
		public int?   partner_card_id { get { return MQuest.m_card_id; } }
		public bool?  display_limit_break_flag  { get { return MQuest.display_limit_break_flag; } }
		/// <summary>
		/// This is the full chara_name, while BattlePlace shows short_name.
		/// </summary>
		public string chara_name      { get { return MQuest.MCard.MChara.chara_name; } }
		public string chara_comment   { get { return MQuest.card_comment; } }
		public string appeal_m_item_id_list { get { return MQuest.appeal_m_item_id_list; } }
		#endregion

		#region IPlaceとしてのゲッター
		public int    stage_id        { get { return m_quest_id; } }
		#endregion

		MQuest _mQuest;
		public MQuest MQuest {
			get {
				if (_mQuest == null) {
					// First() throws when no master quest has this id.
					_mQuest = MasterDataRepository.quest.FindAll().Where(d => d.m_quest_id == m_quest_id).First();
				}
				return _mQuest;
			}
		}

		List<MQuestMission> _mQuestMissions;
		public List<MQuestMission> MQuestMissions {
			get {
				if (_mQuestMissions == null) {
					// An empty list is cached too, because only null triggers the query.
					_mQuestMissions = MasterDataRepository.questMission.FindAll().Where(d => d.m_quest_id == m_quest_id).ToList();
				}
				return _mQuestMissions;
			}
		}

		public int                         m_quest_id            { get; set; }
		public int                         clear_count           { get; set; }
		public int                         stamina_m_item_id     { get; set; }
		public int                         stamina_cost          { get; set; }
		public int                         talk                  { get; set; }
		public int                         talk_max              { get; set; }
		public List<int>                   cleared_mission       { get; set; }

		MQuestMissionCompleteBonus _mQuestMissionCompleteBonus;
		public MQuestMissionCompleteBonus  complete_bonus        {
			get
			{
				if (_mQuestMissionCompleteBonus == null) {
					// A null result is not cached, so the lookup repeats on every read while no
					// bonus row exists.
					_mQuestMissionCompleteBonus = MasterDataRepository.questMissionCompleteBonus.FindOne(m_quest_id);
				}
				return _mQuestMissionCompleteBonus;
			}
		}
		public bool                        is_playable           { get; set; }
		public List<ScrollContentPopupData> condition_info        { get; set; }
	
	}
}
