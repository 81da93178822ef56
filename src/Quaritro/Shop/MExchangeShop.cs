/*
 * Holds one exchange-shop row as public fields: the tab group it belongs to, how it displays, its
 * category, a purchase condition code and ID, what is paid and what is given with their counts,
 * its display name and text, and a purchase cap. Two nested enums type the display and category
 * fields.
 */
namespace Quaritro.Shop
{
    /// <summary>
    /// m_exchange_shopテーブルのデータ格納用
    /// </summary>
    public class MExchangeShop
    {
        /// <summary>各交換アイテムID</summary>
        public int m_exchange_shop_id;
        /// <summary>スワップ先のタブグループ</summary>
        public int m_exchange_shop_group_id;
        /// <summary>タブ表示種別</summary>
        public DisplayType display_type;
        /// <summary>商品カテゴリ</summary>
        public CategoryType category_type;
        /// <summary>購入条件</summary>
        public string condition_type;     // m_exchange_condition.code
        /// <summary>購入条件単位ID</summary>
        public int condition_id;
        /// <summary>費用区分</summary>
        public CostType cost_type;
        /// <summary>費用数</summary>
        public int cost_count;
        /// <summary>付与区分</summary>
        public GiveType give_type;
        /// <summary>付与単位ID</summary>
        public int give_id;
        /// <summary>付与数</summary>
        public int give_count;
        /// <summary>表示名</summary>
        public string name;
        /// <summary>表示情報</summary>
        public string description;
        /// <summary>購入上限数</summary>
        public int limit_count;

        /// <summary>各タブ内での商品表示種別</summary>
        public enum DisplayType
        {
            /// <summary>
            /// Only invalid is fixed at 0, and each later member takes the next value in declared
            /// order, so gem is 1 and item is 8. Inserting or reordering members changes the value
            /// of every member after that point.
            /// </summary>
            invalid = 0,                // 無効
            gem,                        // ジェム
            medal_card,                 // メダルカード
            medal_stone,                // メダル石
            medal_ticket,               // メダル交換チケット
            medal_bgm,                  // メダルBGM
            medal_bg,                   // メダル背景カード
            medal_voice,                // メダル描写カード
            item,                       // そのた消費アイテム
        }

        /// <summary>交換商品カテゴリタイプ</summary>
        public enum CategoryType
        {
            /// <summary>
            /// normal is 0 and the limited kinds follow as 1, 2 and 3, in the order they are
            /// declared here.
            /// </summary>
            normal = 0,     // 通常
            limit_daily,    // 日時制限（一日一回）
            limit_weekly,   // 週制限（一週間に一回）
            limit_monthly,  // 月制限（一月に一回）
        }
    }
}
