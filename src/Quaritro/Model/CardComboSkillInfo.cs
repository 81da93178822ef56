/*
 * Groups one battle deck with one card link skill and one deck skill.
 */
using BattleDeckEdit = Quaritro.Card.DeckEdit.BattleDeckEdit;

namespace Quaritro.Model {
    public class CardComboSkillInfo {
        public BattleDeckEdit.BattleDeckDto Deck { get; set; }
        public MCardLinkSkill LinkSkill { get; set; }
        public MDeckSkill DeckSkill { get; set; }
    }
}
