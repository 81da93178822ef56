namespace Quaritro.Story.Roman
{
	public class RomanStoryFinishApi : BaseStoryFinishApi
	{
		public RomanStoryFinishApi(int storyId)
		{
			// Sub (romance) finish is reported by sub-story id.
			PostParameter.Add("m_sub_story_id", storyId);
		}

		public override string ApiName => "story/roman_finish";
	}
}
