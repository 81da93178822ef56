using System;
using System.Collections.Generic;
using Quaritro.Chara;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Shop
{
    [Serializable]
    public class ExchangeShopDto
    {
        public List<ExchangeShopItemDto> item_list { get; set; }
    }

    [Serializable]
    public class ExchangeShopItemDto
    {
        /// <summary>
        /// m_item_data.
        /// </summary>
        private MItemData _mItem;

        /// <summary>
        /// m_card.
        /// </summary>
        private MCard _mCard;

        /// <summary>
        /// m_bgm.
        /// </summary>
        private MBgm _mBgm;

        /// <summary>
        /// m_sub_story.
        /// </summary>
        private MSubStory _mSubStory;

        /// <summary>
        /// m_voice.
        /// </summary>
        private MVoice _mVoice;

        /// <summary>
        /// Gets or sets m_exchange_shop_id.
        /// </summary>
        public int m_exchange_shop_id { get; set; }

        /// <summary>
        /// Gets or sets カテゴリ種別.
        /// </summary>
        public CategoryType category_type { get; set; }

        /// <summary>
        /// Gets or sets 交換コストタイプ.
        /// </summary>
        public CostType cost_type { get; set; }

        /// <summary>
        /// Gets or sets 交換コスト数.
        /// </summary>
        public int cost_count { get; set; }

        /// <summary>
        /// Gets or sets image_file_name.
        /// </summary>
        public string image_file_name { get; set; }

        /// <summary>
        /// Gets or sets limit_count.
        /// </summary>
        public int limit_count { get; set; }

        /// <summary>
        /// Gets or sets label_text_limit.
        /// </summary>
        public string label_text_limit { get; set; }

        /// <summary>
        /// Gets or sets label_text_remaining.
        /// </summary>
        public string label_text_remaining { get; set; }

        /// <summary>
        /// Gets or sets exchange_count.
        /// </summary>
        public int exchange_count { get; set; }

        /// <summary>
        /// Gets or sets end_date.
        /// </summary>
        public DateTime end_date { get; set; }

        /// <summary>
        /// Gets or sets remaining_seconds.
        /// </summary>
        public int remaining_seconds { get; set; }

        #region Give
        /// <summary>
        /// Gets or sets give_type.
        /// </summary>
        public string give_type { get; set; }

        /// <summary>
        /// Gets or sets give_id.
        /// </summary>
        public int give_id { get; set; }

        /// <summary>
        /// Gets or sets give_count.
        /// </summary>
        public int give_count { get; set; }

        /// <summary>
        /// Gets or sets cost_id.
        /// </summary>
        public int cost_id { get; set; }

        /// <summary>
        /// Gets or sets limit_break.
        /// </summary>
        public int limit_break { get; set; }

        /// <summary>
        /// Limitine 覚醒表記フラグのショートカットプロパティ
        /// </summary>
        public bool display_limit_break_flag => 0 < this.limit_break;
        #endregion

        /// <summary>
        /// 売り切れ判定
        /// </summary>
        public bool IsOutOfStock => this.limit_count == 0 ? false : this.exchange_count >= this.limit_count;

        #region MItem
        /// <summary>
        /// Gets アイテムの情報を渡す
        /// </summary>
        public MItemData MItem
        {
            // The item is looked up lazily by give_id on first access and cached; a null result is
            // looked up again on the next access.
            get
            {
                if (this._mItem == null)
                {
                    this._mItem = MasterDataRepository.item.FindOne(this.give_id);
                }

                return this._mItem;
            }
        }
        #endregion

        #region MCard
        /// <summary>
        /// Gets カードの情報を渡す
        /// </summary>
        public MCard MCard
        {
            // Cached card lookup by give_id; the same give_id is read for every master type, so
            // only the getter matching the item's type is meaningful.
            get
            {
                if (this._mCard == null)
                {
                    this._mCard = MasterDataRepository.card.FindOne(this.give_id);
                }

                return this._mCard;
            }
        }
        #endregion

        #region MBgm
        /// <summary>
        /// Gets BGMの情報を渡す
        /// </summary>
        public MBgm MBgm
        {
            // Cached BGM lookup by give_id, retried while the result is null.
            get
            {
                if (this._mBgm == null)
                {
                    this._mBgm = MasterDataRepository.bgm.FindOne(this.give_id);
                }

                return this._mBgm;
            }
        }
        #endregion

        #region MSubStory
        /// <summary>
        /// Gets サブストーリーの情報を渡す
        /// </summary>
        public MSubStory MSubStory
        {
            // Cached sub-story lookup by give_id, retried while the result is null.
            get
            {
                if (this._mSubStory == null)
                {
                    this._mSubStory = MasterDataRepository.subStory.FindOne(this.give_id);
                }

                return this._mSubStory;
            }
        }
        #endregion

        #region MVoice
        /// <summary>
        /// Gets ボイスの情報を渡す
        /// </summary>
        public MVoice MVoice
        {
            // Cached voice lookup by give_id, retried while the result is null.
            get
            {
                if (this._mVoice == null)
                {
                    this._mVoice = MasterDataRepository.voice.FindOne(this.give_id);
                }

                return this._mVoice;
            }
        }
        #endregion

    }
}
