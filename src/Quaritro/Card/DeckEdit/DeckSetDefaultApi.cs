/*
 * Request that registers a deck, identified by category and number, through the deck/set_default
 * endpoint. It sends only those two values.
 */
namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// おすすめデッキフォルダの登録
    /// </summary>
    public class DeckSetDefaultApi : AbstractApi
    {
        #region コンストラクタ
        /// <param name="deckCategory">デッキカテゴリ</param>
        /// <param name="deckNumber">デッキ番号</param>
        public DeckSetDefaultApi(string deckCategory, string deckNumber)
        {
            AddPostParameter(new
            {
                deck_category = deckCategory,
                deck_number = deckNumber
            });
        }
        #endregion

        /// <summary>エンドポイントのAPI名</summary>
        public override string ApiName => "deck/set_default";
    }
}
