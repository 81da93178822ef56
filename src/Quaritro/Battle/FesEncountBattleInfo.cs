/*
 * Describes one fes battle that the server reports by either a battle id or a battle-enemy id, and
 * resolves the matching master records lazily. MBattleEnemy is looked up first. MBattle then takes
 * its battle id from that enemy record when one is found, and otherwise from m_battle_id. Both
 * results are cached on first access, so changing the ids afterwards does not refresh them.
 */
using System.Linq;
using System;

namespace Quaritro.Battle
{
    /// <summary>
    /// バトルイベント（フェス）告知用バトル情報 クラス
    /// </summary>
    public class FesEncountBattleInfo
    {
        // m_battle_enemy_idとm_battle_idがダブって返ってくるため、
        // 一方が返ってくることを想定しています。
        // 返ってきた方から該当のマスターデータを返却するプロパティを作っています。

        int _m_battle_id;
        int _m_battle_enemy_id;
        DateTime? _limit_end_date;
        bool _is_active_effect;
        string _label_text;
        Model.MBattle _mBattle;
        Model.MBattleEnemy _mBattleEnemy;

        public int m_battle_id
        {
            get { return _m_battle_id; }
            set { _m_battle_id = value; }
        }

        public int m_battle_enemy_id
        {
            get { return _m_battle_enemy_id; }
            set { _m_battle_enemy_id = value; }
        }

        public DateTime? limit_end_date
        {
            get { return _limit_end_date; }
            set { _limit_end_date = value; }
        }

        public bool is_active_effect
        {
            get { return _is_active_effect; }
            set { _is_active_effect = value; }
        }

        public string label_text
        {
            get { return _label_text; }
            set { _label_text = value; }
        }

        public Model.MBattle MBattle
        {
            get
            {
                // Cached after the first lookup. First() throws InvalidOperationException when no
                // battle master row has the chosen id.
                if (_mBattle == null)
                {
                    // An enemy record wins over the directly set id. For example, an enemy whose
                    // m_battle_id is 7 yields battle 7 even if m_battle_id holds 3.
                    int battle_id = (MBattleEnemy != null) ? MBattleEnemy.m_battle_id : this.m_battle_id;
                    _mBattle = Model.MasterDataRepository.battle.FindAll().Where(d => d.m_battle_id == battle_id).First();
                }
                return _mBattle;
            }
        }

        public Model.MBattleEnemy MBattleEnemy
        {
            get
            {
                // When FindOne returns null, the field stays null, so every later access repeats
                // the lookup.
                if (_mBattleEnemy == null)
                {
                    _mBattleEnemy = Model.MasterDataRepository.battleEnemy.FindOne(m_battle_enemy_id);
                }
                return _mBattleEnemy;
            }
        }
    }
}
