namespace Quaritro.Story.Roman
{
	/// <summary>
	/// Requests opening a sub (romance) story with a key; the id is sent by sub-story id.
	/// </summary>
	public class RomanStoryReleaseApi : BaseStoryReleaseApi
	{
		public RomanStoryReleaseApi() : base()
		{
			ParameterKey = "m_sub_story_id";
		}
		public override string ApiName => "story/roman_open";
	}
}
