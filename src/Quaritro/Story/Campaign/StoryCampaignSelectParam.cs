using UnityEngine;

namespace Quaritro.Story.Campaign
{
	/// <summary>
	/// Scene parameter that tells the campaign page which character to reopen.
	/// </summary>
	public struct StoryCampaignSelectParam : IStorySelectParam
	{
		public int CharaId;
		public StoryPartCategory CurrentTab;
		/// <summary>
		/// The tab is always campaign, which is the condition
		/// StoryCampaignSelectController.Initialize checks before restoring CharaId.
		/// </summary>
		public StoryCampaignSelectParam(int charaId)
		{
			CharaId = charaId;
			CurrentTab = StoryPartCategory.campaign;
		}
		public StoryPartCategory GetCurrentStoryPart()
		{
			return CurrentTab;
		}
	}
}
