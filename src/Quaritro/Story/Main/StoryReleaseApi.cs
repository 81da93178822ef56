/*
 * Builds the request for the story/main_open endpoint: one constructor posts the given story id,
 * the other only names m_story_id as the parameter key for the base class.
 */
using Quaritro.Common;

namespace Quaritro.Story.Main
{
    public class StoryReleaseApi : BaseStoryReleaseApi
    {
        public StoryReleaseApi(int storyId) : base()
        {
            PostParameter.Add("m_story_id", storyId);
        }

        public StoryReleaseApi() : base()
        {
            ParameterKey = "m_story_id";
        }

        public override string ApiName => "story/main_open";
    }
}
