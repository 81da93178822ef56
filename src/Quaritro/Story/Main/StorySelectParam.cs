/*
 * Scene-transition parameter carrying series, stage and route ids, which CoInitialize uses to
 * reopen the main-story route list after returning to the screen.
 */
namespace Quaritro.Story.Main
{
    public struct StorySelectParam : IStorySelectParam
    {
        public int seriesId;
        public int stageId;
        public int routeId;
        public StoryPartCategory currentTab;

        public StorySelectParam(int series, int stage, int route)
        {
            seriesId = series;
            stageId = stage;
            routeId = route;
            // The constructor always sets the main tab, so CoInitialize's tab check passes for any
            // value built with it.
            currentTab = StoryPartCategory.main;
        }

        public StoryPartCategory GetCurrentStoryPart()
        {
            return currentTab;
        }
    }
}
