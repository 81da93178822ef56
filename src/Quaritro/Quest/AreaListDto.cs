/*
 * Holds the area list response and answers lookups over it. Stages are grouped under area: main
 * and evolve are keyed by difficulty name, while weekly and events are flat lists. AllStages
 * flattens these groups for searches such as PlayingStage, and the Find methods select one group
 * by category and difficulty. PickAreaPopupList hands out each category's popups once by removing
 * them. DifficultyTabInfos builds one tab entry per difficulty with its matching label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using Quaritro.Quest.AreaSelect;

namespace Quaritro.Quest
{
	public class AreaListDto : BaseDto
	{
		public Area                              area                    { get; set; }
		public List<CategoryTabData>             tab_list                { get; set; }
		public List<DifficultyAdditionalLabel>   label_list              { get; set; }
		public Dictionary<string, List<PopupBody>> popup_info            { get; set; }
		public QuestStatus                       quest_status            { get; set; }

		public class Area
		{
			/// <summary>
			/// Keys are AreaDifficulty names, because FindUAreaStageList looks them up with
			/// areaDifficulty.ToString().
			/// </summary>
			public Dictionary<string, List<UAreaStage>> main { get; set; }
			public Dictionary<string, List<UAreaStage>> evolve { get; set; }
			public List<UAreaStage>                     weekly { get; set; }
			public List<UAreaStage>                     events { get; set; }
		}

		public class QuestStatus
		{
			public bool is_active_quest { get; set; }
			public int  m_area_id       { get; set; }
			public int  m_quest_id      { get; set; }
			public string stage_type    { get; set; }
			public int  deck_number     { get; set; }
			public bool is_revival      { get; set; }
			public int  stamina_m_item_id { get; set; }
			public int  stamina_cost    { get; set; }
		}

		public List<UAreaStage> AllStages
		{
			get
			{
				// main has to be present, while a null evolve contributes nothing. The order main,
				// evolve, weekly, events decides which stage PlayingStage finds first.
				var main = area.main.SelectMany(m => m.Value).ToList();
				var evolve = new List<UAreaStage>();
                if (area.evolve != null) {
                	evolve = area.evolve.SelectMany(m => m.Value).ToList();
                }
				return (new List<List<UAreaStage>>
				{
					main, evolve, area.weekly, area.events,
				}).SelectMany(stages => stages).ToList();
			}
		}

		public UAreaStage PlayingStage
		{
			get
			{
				// Returns null when there is no quest_status or no stage with that area id.
				// Matching is by area id only, and the first stage in AllStages order wins.
				if (quest_status == null) return null;

				//..クエスト中ならareaIdからクエスト進行中ステージを探す.
				return AllStages
					.FirstOrDefault(d =>  d.m_area_id == quest_status.m_area_id);
			}
		}

		public List<UAreaStage> FindUAreaStageList(AreaCategory areaCategory, AreaDifficulty? areaDifficulty)
		{
			switch (areaCategory)
			{
				case AreaCategory.main:
					// The difficulty name is used as the dictionary key; a name not present throws
					// KeyNotFoundException.
					return area.main[areaDifficulty.ToString()];
				case AreaCategory.evolve:
                    if (area.evolve == null) return null;
					return area.evolve[areaDifficulty.ToString()];
				case AreaCategory.weekly:
					return area.weekly;
				case AreaCategory.events:
					return area.events;
				case AreaCategory.none:
					return null;
				default:
					// Any category not listed above throws rather than returning null.
					throw new NotSupportedException("NotSupported: " + areaCategory);
			}
		
		}

		/// <summary>
		/// The entry is removed after it is read, so a second call for the same category returns
		/// null. Each category's popups are handed out once per loaded DTO.
		/// </summary>
		public List<PopupBody> PickAreaPopupList(AreaCategory areaCategory)
		{
			var key = areaCategory.ToString();
			if (!popup_info.ContainsKey(key)) return null;
			var popupList = popup_info[key];
			popup_info.Remove(key);
			return popupList;
		}

		public bool isLevelCategory(AreaCategory areaCategory)
		{
			return areaCategory.Equals(AreaCategory.main) || areaCategory.Equals(AreaCategory.evolve);
		}

		public UAreaStage FindUAreaStage(AreaCategory areaCategory, AreaDifficulty? areaDifficulty, int mAreaId)
		{
			// List.Find returns null when no stage in the group has mAreaId.
			return FindUAreaStageList(areaCategory, areaDifficulty).Find(a => a.m_area_id == mAreaId);
		}

		public List<QuestAreaDifficultyTabInfo> DifficultyTabInfos
		{
			get
			{
				// Builds one entry per AreaDifficulty value, in enum order. The label attached is
				// the first one whose target_type is area_level and whose target_list contains
				// that difficulty's name. A null label_list leaves every AdditionalLabel unset.
				return EnumUtil.GetValues<AreaDifficulty>()
                	.Select(d =>
				   		{
				   		 	var info = new QuestAreaDifficultyTabInfo {Difficulty = d};
							if (label_list != null)
							{
								info.AdditionalLabel = label_list.FirstOrDefault(l =>
							   	   l.target_list != null &&
							   	   l.target_list.Any(t => t == d.ToString()) &&
							   	   l.target_type == NoticeTargetType.area_level);
							}
							return info;
				   		})
                	.ToList();
			}
		}

	}
}
