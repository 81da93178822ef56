/*
 * Request for the favourite deck list. It uses the general deck/list endpoint and sets
 * deck_category to the enum name of DeckCategory.favorite in the base parameters on every read of
 * PostParameter.
 */
using System.Collections.Generic;

namespace Quaritro.Card.DeckEdit.FavoriteDeckEdit
{
    /// <summary>
    /// お気に入りデッキAPI
    /// </summary>
    public class FavoriteDeckApi : AbstractApi
    {
        public FavoriteDeckApi()
        { }

        #region AbstractApiのオーバーライド

        public override string ApiName => "deck/list";

        public override Dictionary<string, object> PostParameter
        {
            get
            {
                var dict = base.PostParameter;
                dict["deck_category"] = DeckCategory.favorite.ToString();
                return dict;
            }
        }
        #endregion
    }
}
