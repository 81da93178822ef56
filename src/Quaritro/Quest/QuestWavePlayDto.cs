/*
 * Response data for a wave play, carrying an encount_battle_info.
 */
using Quaritro.Battle;

namespace Quaritro.Quest
{
    public class QuestWavePlayDto : BaseDto
    {
        public FesEncountBattleInfo encount_battle_info { get; set; }
    }
}
