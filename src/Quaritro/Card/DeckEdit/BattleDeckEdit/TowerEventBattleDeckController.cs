/*
 * Deck-edit rules for a tower event battle, where the leader must be one fixed character.
 * SetCutomOption must run first with a TowerBattleInfo. The cast throws for any other type, and
 * the other overrides read the stored info.
 */
using Quaritro.Battle;
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace Quaritro.Card.DeckEdit.BattleDeckEdit
{
    public class TowerEventBattleDeckController : BattleDeckController
    {
        private TowerBattleInfo _towerBattleInfo;

        public override void SetCutomOption(object info)
        {
            _towerBattleInfo = (TowerBattleInfo)info;
        }

        protected override void SetCutomThumbnailData(ThumbnailDrawData data)
        {
            // Every thumbnail drawn by this controller is pinned to the event's leader character.
            data.fixed_chara_id = _towerBattleInfo.leader_chara_id;
        }

        public override bool IsSelectableLeader(CardSummaryDto card)
        {
            return card.character_id == _towerBattleInfo.leader_chara_id;
        }

        public override bool IsDisableBeforeEmpty(BattleDeckSetDto deck, CardSummaryDto before, CardSummaryDto after)
        {
            // Here a card can always be taken out of the deck, even when that would leave the slot
            // empty.
            return false;
        }
    }
}
