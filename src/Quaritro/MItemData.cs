using Quaritro.Model;

namespace Quaritro
{
    /// <summary>
    /// Item master row. Through IBonusData it exposes item_name as its name.
    /// </summary>
    public class MItemData : IBonusData
    {
        /// <summary>
        /// ストーリーランク報酬のアイテムID
        /// </summary>
        public const int ItemIdStoryKeyMain = 31;
        
        /// <summary>
        /// 章報酬のアイテムID
        /// </summary>
        public const int ItemIdStoryKeySub = 32;
        
        
        /// <summary>
        /// アイテムID
        /// </summary>
        public int m_item_id { get; set; }
        /// <summary>
        /// アイテムカテゴリー
        /// </summary>
        public ItemCategory item_category { get; set; }
        /// <summary>
        /// アイテム具体的な種類、カテゴリー毎の内訳、細分化された物
        /// </summary>
        public ItemType item_type { get; set; }
        /// <summary>
        /// どのイベントに所属しているアイテムか表示
        /// </summary>
        public string event_type { get; set; }
        /// <summary>
        /// アイテム名
        /// </summary>
        public string item_name { get; set; }
        /// <summary>
        /// アイテムの説明文
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 本体
        /// </summary>
        public int effect { get; set; }
        /// <summary>
        /// 交換先名
        /// </summary>
        public string link_name { get; set; }
        /// <summary>
        /// 交換先URL
        /// </summary>
        public string link_scheme { get; set; }

        /// <summary>
        /// ジェム系アイテム判定
        /// </summary>
        /// <returns></returns>
        public bool isItemTypeGem()
        {
            // Exactly these four item types count as gems.
            return item_type == ItemType.gem_addition ||
                   item_type == ItemType.gem_handout ||
                   item_type == ItemType.gem_purchase ||
                   item_type == ItemType.gem_reward;
        }

        /// <summary>
        /// This is an explicit interface member, so it is only reachable through an IBonusData
        /// reference.
        /// </summary>
        string IBonusData.Name => item_name;

        /// <summary>
        /// アイテムがイベント所属かどうかの判定結果
        /// </summary>
        public bool isEventTypeEvents =>
            event_type.Equals(QuaritroEventType.events.ToString()) ||
            event_type.Equals(QuaritroEventType.fes.ToString()) ||
            event_type.Equals(QuaritroEventType.limited.ToString()) ||
            event_type.Equals(QuaritroEventType.revival.ToString());
    }
}
