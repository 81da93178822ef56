using System;
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Fes
{
    public class FesOverviewDto : BaseDto
    {
        /// <summary>
        /// フェス概要 情報
        /// </summary>
        public class FesOverview
        {
            /// <summary>
            /// フェスID
            /// </summary>
            public int m_fes_id { get; set; }
            /// <summary>
            /// フェス名
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// フェス紹介文
            /// </summary>
            public string story_line { get; set; }
            /// <summary>
            /// フェス開催開始日
            /// </summary>
            public DateTime? play_start_date { get; set; }
            /// <summary>
            /// フェス開催終了日
            /// </summary>
            public DateTime? play_end_date { get; set; }
            /// <summary>
            /// フェス終了フラグ(1:フェス終了日時を過ぎている 0:進行中)
            /// </summary>
            public int is_previous { get; set; }
            /// <summary>
            /// プロローグを開催しているかどうか(true:開催中 false:非開催中)
            /// </summary>
            public bool is_open_prologue { get; set; }
            /// <summary>
            /// 復刻フェスID
            /// </summary>
            public int m_revival_fes_id { get; set; }
            /// <summary>
            /// 常設フェスID
            /// </summary>
            public int original_m_fes_id { get; set; }

            /// <summary>
            /// フェスID
            /// </summary>
            public int fesId
            {
                get
                {
                    // A revival overview may leave m_fes_id at 0, so original_m_fes_id is used
                    // instead. For example, m_fes_id 0 and original 12 give 12.
                    return m_fes_id != 0 ? m_fes_id : original_m_fes_id;
                }
            }

            /// <summary>
            /// Built from fesId. For fesId 12 this gives "/fes/12/banner.png".
            /// </summary>
            public string bannerPath { get { return "/fes/" + fesId + "/banner.png"; } }
        }

        /// <summary>
        /// フェス概要 情報
        /// </summary>
        public FesOverview fes_overview { get; set; }
        /// <summary>
        /// 復刻フェス概要 情報
        /// </summary>
        public FesOverview revival_fes_overview { get; set; }
        /// <summary>
        /// 応援中カードIDリスト
        /// </summary>
        public int[] appeal_card_id_list { get; set; }
        /// <summary>
        /// 復刻用フェスイベント用ステータス
        /// </summary>
        public RevivalEventStatusData revival_fes_status { get; set; }
        /// <summary>
        /// 開始、終了、特典などのポップアップのメッセージ管理
        /// </summary>
        public RevivalEventConfirmPopupData play_popup_info{ get; set; }
        /// <summary>
        /// フェス概要情報（通常フェス/復刻フェス 両方に対応）
        /// </summary>
        public FesOverview fesOverviewData
        {
            get
            {
                // Only one overview is expected per response. The regular one wins if both are
                // present.
                return fes_overview ?? revival_fes_overview;
            }
        }

        public List<SpecifyCardListData> specify_card_list { get; set; }

    }

}
