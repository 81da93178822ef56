namespace Quaritro.Story
{
    /// <summary>
    /// The story select page a link opens, numbered like StoryPartCategory (main, sub, other,
    /// events, campaign).
    /// </summary>
    public enum StoryScenePage
    {
        MainStory = 0,
        RomanStory = 1,
        CardStory = 2,
        EventsStory = 3,
        CampaignStory = 4,
    }
}
