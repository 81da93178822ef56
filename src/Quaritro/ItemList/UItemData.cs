/*
 * Pairs a player's item row with its master entry, which is fetched on first use and cached in the
 * instance. Copies made by the copy constructor or by Clone share the cached master reference.
 */
namespace Quaritro.ItemList
{
    using Quaritro.Model;

    /// <summary>
    /// DB上でのアイテムの情報と、マスタとして保持しているアイテムの情報を保持するクラス
    /// </summary>
    public class UItemData : System.ICloneable
    {
        /// <summary>
        ///m_item.m_item_id
        /// </summary>
        public int m_item_id;

        /// <summary>
        /// 利用可能期限
        /// </summary>
        public string limit_end_date { get; set; }

        /// <summary>
        /// プレイヤーが所持する量
        /// </summary>
        public int item_count;

        //* 以下の変数はアクセスされた際に、その時にマスタを参照して格納している。
        private MItemData _mItem;

        //【コンストラクタ】
        public UItemData()
        {
        }

        public UItemData(int m_item_id_, int item_count_, string limit_end_date_)
        {
            this.m_item_id = m_item_id_;
            this.item_count = item_count_;
            this.limit_end_date = limit_end_date_;
        }

        public UItemData(UItemData src_)
            : this(src_.m_item_id, src_.item_count, src_.limit_end_date)
        {
            // The cached master object is shared rather than looked up again, so a clone's MItem
            // matches the source's even when it was assigned by hand.
            this._mItem = src_._mItem;
        }

        /// <summary>
        /// インスタンスのコピーを作成する
        /// </summary>
        /// <returns>コピーしたインスタンス</returns>
        public object Clone()
        {
            return new UItemData(this);
        }

        /// <summary>
        /// 参照元となるマスタデータ情報にアクセスするプロパティ
        /// </summary>
        public MItemData MItem
        {
            get
            {
                // The lookup runs on first access, and again on each access for as long as FindOne
                // returns null. A cached entry is not refreshed if m_item_id changes later.
                if(this._mItem == null)
                {
                    this._mItem = MasterDataRepository.item.FindOne(m_item_id);
                }

                return this._mItem;
            }
            // Assigning null clears the cache, so the next read looks up m_item_id again.
            set
            {
                this._mItem = value;
            }
        }
    }
}
