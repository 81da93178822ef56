/*
 * Lists event login bonus cells through the base layout-group lister; FixLayout disables its
 * layout group so cells keep their positions when reordered.
 */
using RALDATOR.UI;

namespace Quaritro.Home
{
    public class EventLoginBonusItemListerView
        : LayoutGroupItemLister<EventLoginBonusItemCell, LoginBonus.LoginGiveBonus>
    {
        #region Class Method

        protected override void OnCreateCell(EventLoginBonusItemCell cell)
        {
        }

        public void FixLayout()
        {
            this._layoutGroup.enabled = false;
        }
        #endregion
    }
}
