/*
 * Binds revival entries to RevivalListerCell cells; creating a cell needs no extra setup.
 */
using RALDATOR.UI;

namespace Quaritro.RevivalList {
    public class RevivalListerView : LayoutGroupItemLister<RevivalListerCell, RevivalListRevivalDataDto> {
        protected override void OnCreateCell (RevivalListerCell cell) {
            
        }
    }
}
