/*
 * One tower level bonus from a battle result, holding the bonus id, the tower level and the
 * matching master record, which is looked up on first read.
 */
using Quaritro.Model;

namespace Quaritro.Battle.Result
{
    //  フェスタワーイベントのレベルボーナスリスト
    public class TowerEventResultBonusData
    {
        public int m_fes_tower_level_bonus_id { get; set; }
        public int tower_level { get; set; }

        MFesTowerLevelBonus _mfesTowerLevelBonus;

        /// <summary>
        /// MFesTowerLevelBonus
        /// </summary>
        public MFesTowerLevelBonus MFesTowerLevelBonus
        {
            get
            {
                if (_mfesTowerLevelBonus == null)
                {
                    // Only a non-null result is cached, so a missing record is looked up again on
                    // each read.
                    _mfesTowerLevelBonus = MasterDataRepository.towerLevelBonus.FindOne(m_fes_tower_level_bonus_id);
                }
                return _mfesTowerLevelBonus;
            }
        }
    }
}
