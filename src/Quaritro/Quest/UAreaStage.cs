/*
 * One stage in an area list as sent by the server, plus client-side helpers. Places merges quests
 * and battles into one IPlace list, and BattlePlace chooses which battle to show. MArea and
 * MAreaStage fetch master rows by id and cache them; IsFes builds on MArea.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;

namespace Quaritro.Quest
{
	public class UAreaStage
	{

		public int               m_area_stage_id                { get; set; }
		public int               m_area_id                      { get; set; }
		public DateTime?         end_date                       { get; set; }
		public long              remaining_seconds              { get; set; }
		public int               talk                           { get; set; }
		public int               talk_max                       { get; set; }
		public int               mission                        { get; set; }
		public int               mission_max                    { get; set; }
		public int               weekly_type                    { get; set; }

		public int               stamina_m_item_id              { get; set; }
		public int               stamina_cost                   { get; set; }
		public bool              is_enable                      { get; set; }
		public bool              is_revival                     { get; set; }
		public bool              is_clear                       { get; set; }
		public int               enemy_level                    { get; set; }
		public List<QuestPlace>  quest_list                     { get; set; }
		public List<BattlePlace> battle_list                    { get; set; }
		public List<UAreaStageAdditionalLabel> label_list       { get; set; }
		public List<AreaCostData> display_cost_list             { get; set; }

		/// <summary>
		/// This needs a master area row for m_area_id, because MArea returns null when none
		/// matches.
		/// </summary>
		public bool              IsFes                          { get { return MArea.MFes != null; } }

		//..現在のステージを選択した時、最後に使用したデッキ番号.必ず前回使用したデッキ番号の取得ができるとは限らないのでローカル用メンバーで保持しておく.
		public int               LastUseDeckNumber              { get; set; }

		public List<IPlace>      Places                         {
			get {
				// Null lists count as empty, and quests come before battles. A new list is built
				// on every read.
				IEnumerable<IPlace> a = quest_list == null ? new List<IPlace>() : quest_list.Cast<IPlace>();
				IEnumerable<IPlace> b = battle_list == null ? new List<IPlace>() : battle_list.Cast<IPlace>();
				return a.Concat(b).ToList();
			}
		}

		public BattlePlace       BattlePlace                    {
			get {
				if (battle_list == null) return null;
				// Fes stages show the first battle with is_encounted set, so the result stays null
				// until one is encountered. Other stages take the first battle.
				return IsFes ? battle_list.FirstOrDefault(b => b.is_encounted) : battle_list.FirstOrDefault();
			}
		}

		MArea                    _mArea;
		public MArea             MArea {
			get {
				if (_mArea == null) {
					// FirstOrDefault gives null for an unknown id, and null is not cached, so the
					// search repeats on each read.
					_mArea = MasterDataRepository.area.FindAll().FirstOrDefault(d => d.m_area_id == m_area_id);
				}
				return _mArea;
			}
		}

		MAreaStage              _mAreaStage;
		public MAreaStage       MAreaStage {
			get {
				if (_mAreaStage == null) {
					// As with MArea, a null result is not kept, so the lookup runs again on the
					// next read.
					_mAreaStage = MasterDataRepository.areaStage.FindOne(m_area_stage_id);
				}
				return _mAreaStage;
			}
		}

	}
}
