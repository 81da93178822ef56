/*
 * One battle shown in an area stage, implementing IPlace. Server fields are filled by
 * deserialization. The display getters read through MBattle, which looks up the master battle row
 * for m_battle_id on first use and caches it. IsFesBattle prefers the owning area's fes link and
 * falls back to the stored flag only when area is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;

namespace Quaritro.Quest
{
	public class BattlePlace : IPlace
	{
		public ActivateItemInfo            activate_item_info    { get; set; }
		public List<DisplayItemInfo>       display_item_list     { get; set; }
		public int                         m_battle_id           { get; set; }
		public DateTime?                   end_date              { get; set; }
		public int                         remaining_seconds     { get; set; }
		public bool                        is_encounted          { get; set; }

		//..装飾シーン用.
		public bool                        select_flag           { get; set; }
		public UAreaStage                  area                  { get; set; }

		//..ガワ合わせ用.
		public bool                        is_active_effect      { get; set; }
		public string                      label_text            { get; set; }



		#region クラス固有の情報のゲッター
		public string bg_file_name    { get { return MBattle.background_file_name; } }
		public string stage_name      { get { return MBattle.battle_name; } }
		public int?   partner_card_id { get { return MBattle.m_card_id; } }
		public bool?  display_limit_break_flag  { get { return MBattle.display_limit_break_flag; } }
		/// <summary>
		/// This uses the character's short_name, while QuestPlace uses the full chara_name.
		/// </summary>
		public string chara_name      { get { return MBattle.MCard.MChara.short_name; } }
		public string chara_comment   { get { return MBattle.comment; } }
		public string appeal_m_item_id_list { get { return MBattle.appeal_m_item_id_list; } }
		#endregion

		#region IPlaceとしてのゲッター
		public int    stage_id        { get { return m_battle_id; } }
		#endregion

		MBattle _mBattle;
		public MBattle MBattle {
			get {
				if (_mBattle == null) {
					// First() throws when no master row has this id. Once cached, the row is kept
					// even if m_battle_id changes later.
					_mBattle = MasterDataRepository.battle.FindAll().Where(d => d.m_battle_id == m_battle_id).First();
				}
				return _mBattle;
			}
		}

		public bool IsFesBattle {
			get {
				if (area != null)
                {
					// While area is set, any value given to the setter is ignored.
					return area.MArea.MFes != null;
				}
				else
				{
					return _IsFesBattle;
				}
			}
			set { _IsFesBattle = value; }
		}
		bool _IsFesBattle;
	}
}
