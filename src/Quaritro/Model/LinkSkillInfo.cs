/*
 * Pairs a battle deck with a card link skill definition.
 */
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Model;

namespace Quaritro.Model
{
    public class LinkSkillInfo
    {

        #region Dto.

        public Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckDto Deck { get; set; }
        public MCardLinkSkill LinkSkill { get; set; }

        #endregion

    }
}
