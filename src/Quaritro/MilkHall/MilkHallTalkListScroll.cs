/*
 * Lists talk rows in a layout group; created cells get no extra setup.
 */
using RALDATOR.UI;

namespace Quaritro.MilkHall
{
    public class MilkHallTalkListScroll : LayoutGroupItemLister<MilkHallTalkListCell, CharaHakoniwaTalkData>
    {
        protected override void OnCreateCell(MilkHallTalkListCell cell)
        {
            
        }
    }

}
