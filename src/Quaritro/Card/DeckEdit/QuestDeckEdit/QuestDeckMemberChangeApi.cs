/*
 * Organize request for the deck slots; callers add the category, deck number and members.
 */
namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckMemberChangeApi : AbstractApi
    {
        public override string ApiName => "deck/organize";
    }
}
