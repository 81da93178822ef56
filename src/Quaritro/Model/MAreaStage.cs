/*
 * An area stage master row. StageType carries display suffixes in Description attributes. MQuests
 * and MBattles filter the full quest and battle tables by this stage id on first access and cache
 * the lists. MBattle is the first battle in that list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quaritro.Card;
using System.ComponentModel;

namespace Quaritro.Model {
    public class MAreaStage {
        /// <summary>
        /// Each stage type's Description holds its display suffix string. none has an empty suffix.
        /// </summary>
        public enum StageType {
            [Description("")]
            none,
            [Description("(昼)")]
            easy,
            [Description("(夕)")]
            normal,
            [Description("(夜)")]
            hard,
        }

        private List<MQuest> _mQuests;
        private List<MBattle> _mBattles;


        public int m_area_stage_id { get; set; }
        public int m_area_id { get; set; }
        public StageType stage_type { get; set; }
        public string stage_name { get; set; }
        public int release_rank { get; set; }
        public string condition_description { get; set; }
        public int stamina_cost { get; set; }
        public string icon_file_name { get; set; }

        public List<MQuest> MQuests {
            get {
                // Filters the whole quest table once. An empty result is still a non-null list, so
                // it is cached and not filtered again.
                if (_mQuests == null) {
                    _mQuests = MasterDataRepository.quest
                        .FindAll()
                        .Where(d => d.m_area_stage_id == this.m_area_stage_id)
                        .ToList();
                }
                return _mQuests;
            }
        }

        public List<MBattle> MBattles {
            get {
                if (_mBattles == null) {
                    _mBattles = MasterDataRepository.battle
                        .FindAll()
                        .Where(d => d.m_area_stage_id == this.m_area_stage_id)
                        .ToList();
                }
                return _mBattles;
            }
        }

        public MBattle MBattle {
            get {
                // Gives the first battle in table order, or null when the stage has none.
                return (MBattles.Count == 0) ? null : MBattles[0];
            }
        }
    }
}
