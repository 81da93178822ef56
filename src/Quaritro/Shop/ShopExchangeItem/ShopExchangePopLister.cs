using System;

namespace Quaritro.Shop.ShopExchangeItem
{
    /// <summary>
    /// ポップアップでのアイテム交換 アイテムリスター.
    /// </summary>
    public class ShopExchangePopLister : RALDATOR.UI.LayoutGroupItemLister<ShopExchangePopCell, ShopExchangeItemDto>
    {
        /// <summary>
        /// アイテム交換時の呼び出しアクション
        /// </summary>
        public Action onExchangeItem { private get; set; }

        /// <summary>
        /// アイテムセルを生成したときの処理.
        /// </summary>
        /// <param name="cell">アイテムセル.</param>
        protected override void OnCreateCell(ShopExchangePopCell cell)
        {
            // The current onExchangeItem is copied into each cell when it is created, so it must
            // be set before cells are built; a later assignment does not reach existing cells.
            cell.onExchangeItem = this.onExchangeItem;
        }
    }
}
