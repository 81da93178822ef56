using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro
{

    /// <summary>
    /// ボーナス情報
    /// </summary>
    public class BonusInfoDto
    {
        /// <summary>
        /// Cache of the first item lookup; it is reused whatever item id is passed later.
        /// </summary>
        private PowerupItemData _PowerupItemData;

        /// <summary>
        /// 個数
        /// </summary>
        public int give_count { get; set; }

        /// <summary>
        /// ボーナス種別
        /// </summary>
        public GiveType give_type { get; set; }

        /// <summary>
        /// アイテム、カードID
        /// </summary>
        public int give_id
        {
            set
            {
                // give_type must be set before give_id, or the id is routed by the old type; other
                // types discard the id.
                switch (give_type)
                {
                    case GiveType.item:
                        _item_id = value;
                        break;
                    case GiveType.card:
                        _card_id = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 新規獲得フラグ
        /// </summary>
        public bool new_flag { get; set; }

        // アイテム(カード)ID
        private int _card_id;
        public int m_card_id
        {
            get
            {
                return _card_id;
            }
        }


        // アイテムID
        private int _item_id;
        public int item_id
        {
            get
            {
                return _item_id;
            }
        }

        public string item_name
        {
            get
            {
                return GetItemData(item_id).item_name;
            }
        }

        public ItemType item_type
        {
            get
            {
                return GetItemData(item_id).item_type;
            }
        }

        public int powerup_effect
        {
            get
            {
                return GetItemData(item_id).effect;
            }
        }

        /// <summary>
        /// アイテム情報を取得
        /// </summary>
        private PowerupItemData GetItemData(int itemId)
        {
            // Once loaded, the cached row is returned even if item_id has changed.
            if (_PowerupItemData != null) return _PowerupItemData;

            _PowerupItemData = new PowerupItemData();
            AbstractSQLiteDao dao = new ItemDataGetDao();
            dao.AddParameter(itemId);
            IList<PowerupItemData> Dto = dao.Read<PowerupItemData>();
            // Throws when no row exists for itemId.
            _PowerupItemData = Dto[0];
            return _PowerupItemData;
        }
    }

    /// <summary>
    /// Master values for a power-up item as read by ItemDataGetDao.
    /// </summary>
    public class PowerupItemData
    {
        // アイテム名
        public string item_name;
        // アイテム種別
        public ItemType item_type;
        // アイテム効果値
        public int effect;
    }
}
