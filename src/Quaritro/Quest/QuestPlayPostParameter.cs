/*
 * Holds the area, quest, stage, deck and stamina values for a quest play. When area_category is
 * empty, it is looked up in the area master data by m_area_id and cached as a string. If no area
 * matches, the empty value is returned and the lookup is tried again on the next read.
 */
using System.Linq;
using Quaritro.Model;

namespace Quaritro.Quest {
    public class QuestPlayPostParameter {
        public int m_area_id { get; set; }
        string _area_category;
        public string area_category {
            get {
                if (string.IsNullOrEmpty(_area_category)) {
                    var area = MasterDataRepository.area.FindAll().FirstOrDefault(d => d.m_area_id == m_area_id);
                    if (area != null) {
                        _area_category = area.area_category.ToString();
                    }
                }
                return _area_category;
            }
            set { _area_category = value; }
        }
        public int m_quest_id { get; set; }
        public string stage_type { get; set; }
        public int deck_number { get; set; }
        public int stamina_m_item_id { get; set; }
        public int stamina_cost { get; set; }
    }
}
