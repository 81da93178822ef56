/*
 * Response shape for the fes top screen, shared by normal and revival fes. Setter-only revival_*
 * properties write into fes_info and fes_status, and bonus-id aliases write one field. Setting a
 * revival id on FesInfo also rewrites m_fes_id to the original fes id from master data. Bonus and
 * period checks read the current fes and server time from ContentsDataManager.
 */
using System;
using System.Collections.Generic;
using Quaritro.Battle;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Quest;

namespace Quaritro.Fes
{
    public class FesTopDto : BaseDto
    {
        public class FesInfo
        {
            int _revivalFesId;

            public int m_fes_id { get; set; }

            public int m_revival_fes_id
            {
                get { return _revivalFesId; }
                set
                {
                    _revivalFesId = value;

                    // Only positive ids trigger a lookup. For example, revival id 12 whose master
                    // row has original_m_fes_id 3 sets m_fes_id to 3. A later assignment to
                    // m_fes_id would overwrite that, so assignment order matters.
                    if (_revivalFesId > 0)
                    {
                        MRevivalFes mRevivalFes = Model.MasterDataRepository.revivalFes.FindOne(_revivalFesId);
                        // If the master row is missing, m_fes_id keeps whatever value it already
                        // had.
                        if (mRevivalFes != null)
                        {
                            m_fes_id = mRevivalFes.original_m_fes_id;
                        }
                    }
                }
            }

            public DateTime? play_end_date { get; set; }
            
            public List<string> help_image_list { get; set; }

            public SpecialButtonInfo special_button_info { get; set; }

            /// <summary>
            /// クエストボタン情報
            /// </summary>
            public ActivateItemInfo quest_button_info { get; set; }
            
            public bool IsInPeriod()
            {
                DateTime? endDate = play_end_date;
                // A fes without an end date counts as not in period.
                if (endDate == null)
                {
                    return false;
                }
                // Compares against the server time held in commonData. The end instant itself
                // still counts as in period.
                return SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date <= endDate;
            }
        }

        public class FesStatus
        {
            public class NextBonus
            {
                public int less_point { get; set; }
                public int fes_point_bonus_id { get; set; }

                /// <summary>
                /// This setter and the revival one both store into fes_point_bonus_id, so the last
                /// one assigned wins.
                /// </summary>
                public int m_fes_point_bonus_id
                {
                    set
                    {
                        fes_point_bonus_id = value;
                    }
                }

                public int m_revival_fes_point_bonus_id
                {
                    set
                    {
                        fes_point_bonus_id = value;
                    }
                }

                public FesPointBonus FesPointBonus
                {
                    get
                    {
                        // Returns null when the current fes has no matching point bonus.
                        return SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.FesPointBonuses.Find(bonus => bonus.fes_point_bonus_id == fes_point_bonus_id);
                    }
                }
            }
            public int fes_rank { get; set; }
            public int fes_point { get; set; }
            public NextBonus next_bonus { get; set; }
            /// <summary>
            /// The battle reference may carry either a battle id or an enemy id.
            /// </summary>
            public FesEncountBattleInfo active_battle { get; set; }
        }

        public class SpecialButtonInfo
        {
            public string button_text { get; set; }
            public string url_scheme { get; set; }
            public int m_item_id { get; set; }
            public List<TowerEventItemData> have_count_list { get; set; }
            public List<int> m_item_id_list { get; set; }
        }

        // DTOプロパティ
        public FesInfo fes_info { get; set; }

        public FesInfo revival_fes_info
        {
            // Revival and normal info land in the same property, so readers only use fes_info.
            set { fes_info = value; }
        }

        public FesStatus fes_status { get; set; }

        public FesStatus revival_fes_status
        {
            // Same redirect for status, letting fes_status serve both fes kinds.
            set { fes_status = value; }
        }

        public List<PopupBody> popup_list { get; set; }
        public List<FlickBannerDto> banner_list { get; set; }
        public TowerEventStatusData tower_status { get; set; }
        public List<TowerEventTowerData> tower_list;
        public List<TowerEventPlayerData> detail_player_list { get; set; }
        public List<TowerEventTopCommentData> tower_comment_list { get; set; }
    }
}
