
/*
 * Finish request for a campaign story; it posts the id as m_sub_story_id when the request is
 * built.
 */
namespace Quaritro.Story.Campaign
{
	public class StoryCampaignFinishApi : BaseStoryFinishApi
	{
		public StoryCampaignFinishApi(int storyId)
		{
			PostParameter.Add("m_sub_story_id", storyId);
		}

		public override string ApiName => "story/campaign_finish";
	}
}
