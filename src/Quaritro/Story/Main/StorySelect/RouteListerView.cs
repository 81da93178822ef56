/*
 * Carousel lister of StorySelectController cells over StoryRouteDtoBase items, whose OnCreateCell
 * adds no setup to new cells.
 */
using RALDATOR.UI;

namespace Quaritro.Story.Main.StorySelect
{
    public class RouteListerView: RALDATOR.UI.CarouselItemLister<Quaritro.Story.Main.StorySelect.StorySelectController, StoryRouteDtoBase>
    {
        protected override void OnCreateCell(StorySelectController cell)
        {
        }
    }
}
