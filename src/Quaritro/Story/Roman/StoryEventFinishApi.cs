/*
 * Finish request for an event story; it posts the id as m_sub_story_id when built.
 */
namespace Quaritro.Story.Roman
{
	public class StoryEventFinishApi : BaseStoryFinishApi
	{
		public StoryEventFinishApi(int storyId)
		{
			PostParameter.Add("m_sub_story_id", storyId);
		}

		public override string ApiName => "story/event_finish";
	}
}
