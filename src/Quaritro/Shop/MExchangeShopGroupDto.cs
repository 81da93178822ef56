using System;

namespace Quaritro.Shop
{
    /// <summary>
    /// m_exchange_shop_groupテーブルのデータ格納用
    /// </summary>
    public class MExchangeShopGroupDto
    {
        /// <summary>グループID</summary>
        public int m_exchange_shop_group_id { get; set; }
        /// <summary>表示種別</summary>
        public string display_type { get; set; }
        /// <summary>タブ表示名</summary>
        public string tab_name { get; set; }
        /// <summary>タイトル下部表示用コメント</summary>
        public string title_comment { get; set; }
        /// <summary>表示期間_開始</summary>
        public DateTime start_date { get; set; }
        /// <summary>表示期間_終了</summary>
        public DateTime end_date { get; set; }
    }
}
