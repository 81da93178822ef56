
/*
 * Card story start request; it posts the id under m_sub_story_id in place of the base key.
 */
namespace Quaritro.Story.Card
{
	public class CardStoryStartApi : BaseStoryStartApi
	{
		public CardStoryStartApi() : base()
		{
			parameterKey = "m_sub_story_id";
		}
		public override string ApiName => "story/card_start";
	}
}
