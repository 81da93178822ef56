
/*
 * Event story start request; it swaps the posted key for m_sub_story_id.
 */
namespace Quaritro.Story.Roman
{
	public class StoryEventStartApi : BaseStoryStartApi
	{
		public StoryEventStartApi() : base()
		{
			parameterKey = "m_sub_story_id";
		}
		public override string ApiName => "story/event_start";
	}
}
