/*
 * Enemy data for a battle as received from the server, plus master data records looked up by id.
 * MCard and MBattleEnemy are fetched on first read and cached. display_limit_break_flag reads
 * through MBattleEnemy and is false when no record exists. The deck auto edit sorts and filters
 * cards by color.
 */
using Quaritro.Card;
using Quaritro.Model;
using System;

namespace Quaritro.Battle
{
    public class EnemyInfo
    {
        public int m_battle_enemy_id { get; set; }

        /// <summary>
        /// バトル相手敵の名前
        /// </summary>
        public string enemy_name { get; set; }

        /// <summary>
        /// バトル相手の画像名
        /// </summary>
        public string image_file_name { get; set; }

        /// <summary>
        /// 敵カードのカードID
        /// </summary>
        public int m_card_id { get; set; }

        MCard _MCard;

        public MCard MCard
        {
            get
            {
                // Only a non-null result is kept, so a missing record is looked up again on each
                // read. Changing m_card_id after a record has been cached does not refresh it.
                if (_MCard == null)
                {
                    _MCard = MasterDataRepository.card.FindOne(m_card_id);
                }
                return _MCard;
            }
        }
        public bool display_limit_break_flag
        {
            get
            {
                if (MBattleEnemy != null)
                {
                    return MBattleEnemy.display_limit_break_flag;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// バトル相手の属性
        /// </summary>
        public CardType color { get; set; }

        MBattleEnemy _mBattleEnemy;

        /// <summary>
        /// 敵の情報
        /// </summary>
        public MBattleEnemy MBattleEnemy
        {
            get
            {
                // Same caching as MCard, keyed by m_battle_enemy_id.
                if (_mBattleEnemy == null)
                {
                    _mBattleEnemy = MasterDataRepository.battleEnemy.FindOne(m_battle_enemy_id);
                }

                return _mBattleEnemy;
            }
        }

        /// <summary>
        /// クエスト難易度
        /// </summary>
        public int hardle { get; set; }

        /// <summary>
        /// クリア済みフラグ
        /// </summary>
        public int progress { get; set; }

        /// <summary>
        /// 敵キャラのレベル
        /// </summary>
        public string enemy_level { get; set; }

        /// <summary>
        /// 敵が有効な期間
        /// </summary>
        public DateTime? limit_end_date { get; set; }
    }
}
