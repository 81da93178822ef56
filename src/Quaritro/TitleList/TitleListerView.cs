namespace Quaritro.TitleList
{
    using Quaritro.Model;
    using RALDATOR.UI;

    public class TitleListerView : LayoutGroupItemLister<TitleCell, MGlory>
    {
        /// <summary>
        /// Cells need no setup when created; DrawData sets each one per title.
        /// </summary>
        protected override void OnCreateCell(TitleCell cell)
        {
            // 何もしない
        }
    }
}
