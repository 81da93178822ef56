/*
 * Finish request for a card story; it posts the id as m_sub_story_id when built.
 */
namespace Quaritro.Story.Card
{
	public class CardStoryFinishApi : BaseStoryFinishApi
	{
		public CardStoryFinishApi(int storyId)
		{
			PostParameter.Add("m_sub_story_id", storyId);
		}

		public override string ApiName => "story/card_finish";
	}
}
