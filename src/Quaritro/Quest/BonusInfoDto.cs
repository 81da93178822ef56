/*
 * Describes one bonus reward whose id is stored as an item id or a card id depending on give_type,
 * with item details fetched lazily from master data.
 */
namespace Quaritro.Quest
{
    public class BonusInfoDto
    {
        private int _item_id;
        private int _card_id;
        private Quaritro.MItemData _mItem;

        public int give_count { get; set; }

        public GiveType give_type { get; set; }

        /// <summary>
        /// Write-only and routed by the give_type set at that moment, so give_type must be assigned
        /// first; changing give_type afterward does not move the stored value, and types other than
        /// item and card discard it.
        /// </summary>
        public int give_id
        {
            set
            {
                switch (this.give_type)
                {
                    case (GiveType.item):
                    {
                        this._item_id = value;
                        break;
                    }
                    case (GiveType.card):
                    {
                        this._card_id = value;
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
        }

        public bool new_flag { get; set; }

        public int m_card_id
        {
            get
            {
                return this._card_id;
            }
        }

        public int item_id
        {
            get
            {
                return this._item_id;
            }
        }

        /// <summary>
        /// Reading item_name, item_type or powerup_effect triggers the master lookup through MItem.
        /// </summary>
        public string item_name
        {
            get
            {
                return this.MItem.item_name;
            }
        }

        public Quaritro.ItemType item_type
        {
            get
            {
                return this.MItem.item_type;
            }
        }

        public int powerup_effect
        {
            get
            {
                return this.MItem.effect;
            }
        }

        public int box_id { get; set; }

        /// <summary>
        /// Fetched by item_id on the first read and cached for every later read.
        /// </summary>
        public Quaritro.MItemData MItem
        {
            get
            {
                if (this._mItem == null)
                {
                    this._mItem = Quaritro.Model.MasterDataRepository.item.FindOne(this.item_id);
                }
                return this._mItem;
            }
        }
    }
}
