namespace Quaritro.Story.Roman
{
	public class RomanStoryStartApi : BaseStoryStartApi
	{
		public RomanStoryStartApi() : base()
		{
			// Sub (romance) episodes are sent by sub-story id.
			parameterKey = "m_sub_story_id";
		}
		public override string ApiName => "story/roman_start";
	}
}
