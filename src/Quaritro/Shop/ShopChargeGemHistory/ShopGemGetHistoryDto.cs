/*
 * Maps the gem purchase history response. It holds a list of entries, and each entry has the
 * purchase date, the gems bought, the amount paid, the price per gem, and the gems left with their
 * value.
 */
using System;
using System.Collections.Generic;

namespace Quaritro.Shop.ShopChargeGemHistory
{
    /// <summary>
    /// ショップ購入履歴（ジェム）DTOクラス
    /// </summary>
    public class ShopGemGetHistoryDto : BaseDto
    {
        /// <summary>
        /// The history popup reads this list directly and hands it to the list view, which reads
        /// its Count.
        /// </summary>
        public List<GemGetHistory> gem_get_history_list { get; set; }

        public class GemGetHistory
        {
            /// <summary>ジェム購入日</summary>
            public DateTime get_date { get; set; }

            /// <summary>購入ジェム数</summary>
            public int get_purchase_gem_count { get; set; }

            /// <summary>購入金額</summary>
            public int buy_price { get; set; }

            /// <summary>ジェム単価</summary>
            public int unit_price { get; set; }

            /// <summary>餘りジェム数</summary>
            public int rest_count { get; set; }

            /// <summary>餘りジェム金額</summary>
            public int rest_price { get; set; }
        }
    }
}
