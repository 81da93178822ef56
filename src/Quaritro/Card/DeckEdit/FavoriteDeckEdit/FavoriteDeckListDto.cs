namespace Quaritro.Card.DeckEdit.FavoriteDeckEdit
{
    using System.Collections.Generic;

    /// <summary>
    /// Response of the favourite deck list request.
    /// </summary>
    public class FavoriteDeckListDto : BaseDto
    {
        /// <summary>
        /// デッキ一覧
        /// </summary>
        public List<FavoriteDeckDto> deck_list { get; set; }
    }

    /// <summary>
    /// One favourite deck; the edit screen treats card_list as five ordered slots with slot 0 as
    /// leader.
    /// </summary>
    public class FavoriteDeckDto
    {
        /// <summary>
        /// デッキ番号
        /// </summary>
        public string deck_number { get; set; }

        /// <summary>
        /// デッキ名
        /// </summary>
        public string deck_name { get; set; }

        /// <summary>
        /// お気に入りデッキフラグ
        /// </summary>
        public bool main_flag { get; set; }

        /// <summary>
        /// デッキカテゴリ
        /// </summary>
        public string deck_category { get; set; }

        /// <summary>
        /// カード一覧
        /// </summary>
        public List<CardSummaryDto> card_list { get; set; }
    }
}
