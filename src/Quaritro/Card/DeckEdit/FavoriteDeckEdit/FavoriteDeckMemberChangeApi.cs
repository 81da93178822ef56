/*
 * Names the deck/organize request; callers fill PostParameter before connecting.
 */
namespace Quaritro.Card.DeckEdit.FavoriteDeckEdit
{
    public class FavoriteDeckMemberChangeApi : AbstractApi
    {
        public override string ApiName => "deck/organize";
    }
}
