/*
 * Request that renames one deck. It posts the deck's category, its number and the new name to the
 * deck/edit_name endpoint.
 */
namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// デッキ名編集
    /// </summary>
    public class DeckEditNameApi : AbstractApi
    {
        #region コンストラクタ
        public DeckEditNameApi(string deckCategory, string deckNumber, string newDeckName)
        {
            AddPostParameter(new
            {
                deck_category = deckCategory,
                deck_number = deckNumber,
                new_deck_name = newDeckName,
            });
        }
        #endregion

        /// <summary>エンドポイントのAPI名</summary>
        public override string ApiName => "deck/edit_name";
    }
}
