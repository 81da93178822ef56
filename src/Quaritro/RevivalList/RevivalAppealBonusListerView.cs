/*
 * A layout-group list of appeal bonus cells; it does no setup of its own for each cell.
 */
using Quaritro.Common;

namespace Quaritro.RevivalList {
    public class RevivalAppealBonusListerView : RALDATOR.UI.LayoutGroupItemLister<RevivalAppealBonusListerCell, RevivalListAppealBonusData> {
 
        
        #region Methods
       
        protected override void OnCreateCell(RevivalAppealBonusListerCell cell) {}
       
        #endregion
        


    }
}
