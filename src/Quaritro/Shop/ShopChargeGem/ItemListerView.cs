/*
 * Lists ItemCell rows for PaymentShopItemDto data and adds no work when a cell is created.
 */
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopChargeGem
{
    /// <summary>
    /// 「リストビュークラス」
    /// 独自処理無し
    /// </summary>
    public class ItemListerView : LayoutGroupItemLister<ItemCell, PaymentShopItemDto>
    {
        protected override void OnCreateCell(ItemCell cell)
        {
        }
    }
}
