using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// Thumbnail scroll selector for deck editing. Only data whose is_selectable equals true can be
    /// selected. Cells need no extra setup when created.
    /// </summary>
    public class DeckEditSelectorView : RecycleScrollItemSelector<BigThumbnailItemController, ThumbnailDrawData>
    {
        #region オーバーライド

        public override bool IsSelectable(ThumbnailDrawData data)
        {
            return data.is_selectable == true;
        }

        protected override void OnCreateCell(BigThumbnailItemController cell)
        {
        }

        #endregion
    }
}
