/*
 * A battle master row with lazy links: the stage by m_area_stage_id, the area through that stage's
 * m_area_id, and the fes through the area. Stage, area and card are cached after the first lookup
 * that finds them. IsEventBattle follows this chain to the area's fes id.
 */
using System;
using System.Linq;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class MBattle {
        private MAreaStage _MAreaStage;
        private MArea _MArea;
        private MCard _mCard;

        public int m_battle_id { get; set; }
        public int m_area_stage_id { get; set; }
        public string battle_name { get; set; }
        public string background_file_name { get; set; }
        public int m_card_id { get; set; }
        public bool display_limit_break_flag { get; set; }
        public string comment { get; set; }
        public BattleType battle_type { get; set; }
        public int intimacy_exp { get; set; }
        public int bonus_battle_point_rate { get; set; }
        public int play_limit_minutes { get; set; }
        public string appeal_m_item_id_list { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }

        public bool IsEventBattle {
            get {
                // A revival area has already copied its original fes id into m_fes_id, so revival
                // battles count as event battles too.
                return this.MArea.m_fes_id > 0;
            }
        }

        public MAreaStage MAreaStage {
            get {
                if (_MAreaStage == null) {
                    _MAreaStage = MasterDataRepository.areaStage.FindOne(m_area_stage_id);
                }
                return _MAreaStage;
            }
        }

        public MArea MArea {
            get {
                if (_MArea == null) {
                    // The area is matched through the stage's m_area_id, so reading this first
                    // resolves MAreaStage.
                    _MArea = MasterDataRepository.area.FindAll().FirstOrDefault(a => a.m_area_id == this.MAreaStage.m_area_id);
                }
                return _MArea;
            }
        }

        public MFes MFes {
            get {
                // Not cached here. The area's own MFes cache applies.
                return this.MArea.MFes;
            }
        }

        public MCard MCard {
            get {
                if (_mCard == null) {
                    _mCard = MasterDataRepository.card.FindOne(m_card_id);
                }
                return _mCard;
            }
        }
    }
}
