/*
 * An enemy row for a battle. CardStatusType maps the enemy's color to a card status type.
 */
using System;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class MBattleEnemy {
        public int m_battle_enemy_id { get; set; }
        public int m_battle_id { get; set; }
        public int enemy_level { get; set; }
        public string enemy_name { get; set; }
        public CardType color { get; set; }
        public int m_chara_id { get; set; }
        public int m_card_id { get; set; }
        public bool display_limit_break_flag { get; set; }
        public int hurdle { get; set; }
        public int point { get; set; }
        public int clear_encount_m_battle_id { get; set; }
        public int clear_encount_rate { get; set; }
        public bool del_flag { get; set; }
        public DateTime? reg_date { get; set; }
        public DateTime? update_time { get; set; }

        /// <summary>
        /// Red maps to power, green to tech and blue to speed. Any other color logs a warning and
        /// falls back to level.
        /// </summary>
        public CardStatusType CardStatusType {
            get {
                switch (color) {
                    case CardType.red:
                        return CardStatusType.power;
                    case CardType.green:
                        return CardStatusType.tech;
                    case CardType.blue:
                        return CardStatusType.speed;
                    default:
                        Debug.LogWarning("不明な敵の弱点属性です: " + color);
                        return CardStatusType.level;
                }
            }
        }
    }
}
