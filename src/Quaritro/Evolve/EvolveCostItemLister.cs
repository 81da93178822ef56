using RALDATOR.UI;

namespace Quaritro.Evolve
{
    /// <summary>
    /// アイテムリスター.
    /// </summary>
    public class EvolveCostItemLister : LayoutGroupItemLister<EvolveCostCell, EvolveCost>
    {
        /// <summary>
        /// セルオブジェクトの作成時に呼ばれ、引数のセルから必要な初期化を行います
        /// </summary>
        protected override void OnCreateCell(EvolveCostCell cell)
        {
        }
    }
}
