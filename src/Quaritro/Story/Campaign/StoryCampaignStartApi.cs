/*
 * Campaign story start request; it swaps the posted key for m_sub_story_id.
 */
namespace Quaritro.Story.Campaign
{
	public class StoryCampaignStartApi : BaseStoryStartApi
	{
		/// <summary>
		/// The base field initializer runs first, so this assignment replaces m_story_id before
		/// AddStoryId can be called.
		/// </summary>
		public StoryCampaignStartApi() : base()
		{
			parameterKey = "m_sub_story_id";
		}
		public override string ApiName => "story/campaign_start";
	}
}
