/*
 * Holds one present row as returned by the stock endpoints. It resolves give_id against item or
 * card master data on first access and caches the result. Which lookup is meaningful depends on
 * give_type.
 */
using UnityEngine;
using Quaritro.Model;

namespace Quaritro.Present
{
    public class PresentListDto
    {
        public int stock_number { get; set; }
        public GiveType give_type { get; set; }
        public int give_id { get; set; }
        public int give_level { get; set; }
        public int give_count { get; set; }
        public string description { get; set; }
        public string end_date { get; set; }
        public long remaining_seconds { get; set; }
        public string receive_date { get; set; }
        public string start_date { get; set; }
        public bool IsLast { get; set; }
		
        private MItemData _item;
        /// <summary>
        /// Returns null when give_id is 0. Otherwise it looks up give_id in the item master once
        /// and caches the result; a null result is not cached, so it is looked up again next time.
        /// </summary>
        public MItemData item
        {
            get
            {
                if (give_id == 0) { return null; }
                if (_item != null) { return _item; }
                _item = MasterDataRepository.item.FindOne(give_id);
                return _item;
            }
        }
        
        private MCard _card;
        /// <summary>
        /// Uses the same give_id as item, but in the card master, so callers must check give_type
        /// before choosing this or item.
        /// </summary>
        public MCard card
        {
            get
            {
                if (give_id == 0) { return null; }
                if (_card != null) { return _card; }
                _card = MasterDataRepository.card.FindOne(give_id);
                return _card;
            }
        }

        /// <summary>
        /// Empty when no card resolves, which lets cells join it to the name without a null check.
        /// </summary>
        public string chara_name
        {
            get
            {
                if (card == null) { return string.Empty; }
                return card.MChara.chara_name;
            }
        }
    }
}
