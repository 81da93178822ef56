/*
 * Carries the battle's data into the result scene, where BattleResultController.Awake reads it
 * from the transition manager's current parameter.
 */
using Quaritro.Card;
using Quaritro.Model;
using Quaritro.Quest;

namespace Quaritro.Battle.Result
{
    public class BattleResultSceneParam
    {
        public BattlePlace selectStage { get; set; }
        public BattleFinishDto finishDto { get; set; }
        public CardSummaryDto leader { get; set; }
        public MClientVoice voice { get; set; }
        public int useDeckCount { get; set; }
        public bool isStageClear { get; set; }
    }
}
