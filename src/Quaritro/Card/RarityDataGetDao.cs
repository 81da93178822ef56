/*
 * Builds a query on the master SQLite table that fetches card rarity rows for a set of rarities,
 * and maps each row to a RarityDto. Rows flagged as deleted are left out.
 */
using Quaritro.Common;

namespace Quaritro.Card
{
    /// <summary>
    /// カードのレアリティ情報取得用のDao（module="sqlite"）
    /// </summary>
    public class RarityDataGetDao : MasterDBSqliteDao
    {
        /// <summary>
        /// SQLカスタマイズ
        /// </summary>
        protected override string Query
        {
            get
            {
                var sb = new System.Text.StringBuilder("SELECT * FROM `m_card_rare` WHERE `rare` IN ( ?");
                // The query gets one placeholder per parameter: three parameters give "IN ( ?, ?,
                // ? )". With no parameters, a single placeholder remains.
                for (int i = 1; i < Parameter.Count; i++)
                {
                    sb.Append(", ?");
                }
                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
    }

    // カードレアリティの情報を保持するDTO
    public class RarityDto
    {
        public RarityDto()
        {
        }

        public CardRarity rare { get; set; }
        public int base_price { get; set; }
        /// <summary>カードの最大レベルの初期値</summary>
        public int max_level { set; get; }
        /// <summary>カードの限界突破回数</summary>
        public int max_limit_break { set; get; }
    }
}
