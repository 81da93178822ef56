/*
 * Keeps the area cells laid out, and scrolls the horizontal ScrollRect so a chosen cell sits in
 * view. Cells near either end are handled as special cases; other cells get a scroll position
 * worked out from their layout x.
 */
namespace Quaritro.Quest.AreaSelect
{
    using Quaritro.Model;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;

    public class AreaListController : LayoutGroupItemLister<AreaController, UAreaStage>
    {
        public void CenteringObject(int areaIndex)
        {
            // Indexes 0 and 1 leave the scroll position as it is.
            if(areaIndex < 2)
            {
                return;
            }

            // The layout is rebuilt first so cell positions and preferred width are current.
            LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform as RectTransform);
            // With 10 cells, indexes 8 and 9 jump to the right end.
            if(areaIndex > _currentDataList.Count - 3)
            {
                base.GetComponent<ScrollRect>().horizontalNormalizedPosition = 1f;
            }
            else
            {
                float x = GetCellByIndex(areaIndex).transform.localPosition.x;
                float preferredWidth = base.GetComponentInChildren<HorizontalLayoutGroup>().preferredWidth;
                float scrollWidth = (base.GetComponent<ScrollRect>().transform as RectTransform).sizeDelta.x;
                // For example, x = 1325, content width 3000 and view width 1000 give (1325 − 325)
                // / 2000 = 0.5.
                base.GetComponent<ScrollRect>().horizontalNormalizedPosition = (x - 325f) / (preferredWidth - scrollWidth);
            }
        }

        protected override void OnCreateCell(AreaController cell)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform as RectTransform);
        }
    }
}
