/*
 * Response data for the battle cooperator request: a cooperator list plus one enemy info object.
 */
using System.Collections.Generic;

namespace Quaritro.Battle
{
    public class BattleCooperatorListDto : BaseDto
    {
        /// <summary>
        /// 推奨協力者リスト
        /// </summary>
        public List<CooperatorInfo> cooperator { get; set; }

        /// <summary>
        /// 敵情報
        /// </summary>
        public EnemyInfo enemy { get; set; }
    }
}
