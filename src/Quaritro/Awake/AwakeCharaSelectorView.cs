/*
 * Selection list of thumbnails used as awaking material for a parent card set through SetData.
 * IsSelectable allows another pick only while the material already chosen keeps the parent's limit
 * break below its maximum.
 */
using System.Collections.Generic;
using Quaritro.Card;
using RALDATOR.UI;

namespace Quaritro.Awake
{
  public class AwakeCharaSelectorView : RecycleScrollItemSelector<BigThumbnailItemController, ThumbnailDrawData>
  {
    /// <summary>
    /// Card being awakened; SetData must run before IsSelectable reads its limit break values.
    /// </summary>
    private CardSummaryDto ParentData;

    public void SetData(CardSummaryDto data)
    {
      this.ParentData = data;
    }

    public override bool IsSelectable(ThumbnailDrawData data)
    {
      bool? isSelectable = data.is_selectable;
      // A thumbnail whose is_selectable is null or false is rejected outright.
      if ((!isSelectable.GetValueOrDefault() ? 1 : (!isSelectable.HasValue ? 1 : 0)) != 0)
        return false;
      List<int> intList = new List<int>();
      foreach (ThumbnailDrawData selectedData in this.selectedDataList)
      {
        List<int> list = intList;
        int? limitBreak = selectedData.limit_break;
        // Each chosen material adds its own limit_break plus one.
        int? nullable = limitBreak.HasValue ? new int?(limitBreak.GetValueOrDefault() + 1) : new int?();
        list.Add(nullable.Value);
      }
      bool flag = false;
      int num = this.ParentData.limit_break;
      using (List<int>.Enumerator enumerator = intList.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          int current = enumerator.Current;
          // Reached when an earlier pick already hit the maximum and more picks follow.
          if (flag)
            return false;
          num += current;
          flag = this.ParentData.max_limit_break_count <= num;
        }
      }
      // Example: parent at 1 with max 4, one pick at 0 gives 2, which is still selectable. Picks
      // at 1 and 0 give 4, so no further pick is allowed.
      return !flag;
    }

    protected override void OnCreateCell(BigThumbnailItemController cell)
    {
    }

    /// <summary>
    /// Exposes the base click handling unchanged.
    /// </summary>
    public void OnClickItemCell(BigThumbnailItemController cell)
    {
      base.OnClickItemCell(cell);
    }
  }
}
