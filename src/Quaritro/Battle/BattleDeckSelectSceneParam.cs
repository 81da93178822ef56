/*
 * Values handed to the deck selection scene: the chosen stage, the battle info request parameter,
 * the deck count and the last clear state.
 */
using Quaritro.Quest;

namespace Quaritro.Battle
{
    public class BattleDeckSelectSceneParam
    {
        public BattlePlace selectStage { get; set; }

        public BattleInfoPostParameter postParam { get; set; }

        public int use_deck_count { get; set; }

        /// <summary>
        /// 前回のストーリー進行状況がクリア判定かどうか
        /// </summary>
        public bool is_stage_clear { get; set; }
    }
}
