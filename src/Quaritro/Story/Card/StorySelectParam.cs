/*
 * Scene parameter that tells the "other" story page which tab and character to reopen, with room
 * for quest result values.
 */
using UnityEngine;

namespace Quaritro.Story.Card
{
	public struct StorySelectParam : IStorySelectParam
	{
		public int CharaId;
		public StoryPartCategory CurrentTab;
		public StoryOtherCategory CurrentSmallTab;
		public int MQuestId;
		public int TalkExp;
		public bool IsQuest;
		/// <summary>
		/// With no category, it copies the current tab from StoryCardSelectController.Instance,
		/// which must already be set.
		/// </summary>
		public StorySelectParam(int charaId, StoryOtherCategory? category = null)
		{
			CharaId = charaId;
			CurrentTab = StoryPartCategory.other;
			CurrentSmallTab = category != null ? (StoryOtherCategory)category : StoryCardSelectController.Instance.CurrentSmallTab;
			// The quest fields start at zero or false, and callers assign them afterwards if
			// needed.
			MQuestId = TalkExp =  0;
			IsQuest = false;
		}
		public StoryPartCategory GetCurrentStoryPart()
		{
			return CurrentTab;
		}
	}
}
