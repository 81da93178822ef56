using System;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Fes
{
    #region 子要素

    /// <summary>
    /// 復刻フェス用 フェス概要用 フェスステータス
    /// </summary>
    public class RevivalEventStatusData
    {
        /// <summary>
        /// クリアflag
        /// </summary>
        public bool is_clear { set; get; }
    }

    /// <summary>
    /// 復刻フェス用 フェス概要用 フェス参加開始画面 情報
    /// </summary>
    public class RevivalEventConfirmPopupData
    {
        /// <summary>
        /// プレイ可能時間
        /// </summary>
        public int playable_hour { get; set; }
        /// <summary>
        /// キャンペーン開催中かどうかflag
        /// </summary>
        public bool is_campaign_term { get; set; }
        /// <summary>
        /// プレイコスト情報
        /// </summary>
        public RevivalEventConfirmPopupCostData play_cost_info { get; set; }
    }


    /// <summary>
    /// 復刻フェス用 プレイコスト情報
    /// </summary>
    public class RevivalEventConfirmPopupCostData
    {
        private MItemData _mItemData = null;

        /// <summary>
        /// コストID
        /// </summary>
        public int cost_id { get; set; }
        /// <summary>
        /// コストの数
        /// </summary>
        public int cost_count { get; set; }
        /// <summary>
        /// コストタイプ
        /// </summary>
        public String cost_type { get; set; }
        /// <summary>
        /// URLスキーム
        /// </summary>
        public String url_scheme { get; set; }
        /// <summary>
        /// ボタンテキスト
        /// </summary>
        public String button_text { get; set; }

        public MItemData mItemData
        {
            get
            {
                // Looked up only for a positive cost_id. A null result is retried on the next
                // read.
                if (0 < cost_id && _mItemData == null)
                {
                    _mItemData = MasterDataRepository.item.FindOne(cost_id);
                }
                return _mItemData;
            }
        }

    }

    public class SpecifyCardListData
    {
        public int m_card_id { get; set; }
        public string specify_icon_type { get; set;}
    }
    #endregion
}
