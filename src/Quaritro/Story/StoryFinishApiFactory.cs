/*
 * Picks the story-finish API to build from the parameter of the scene to return to. A parameter
 * that is not an IStorySelectParam falls back to the main API. Otherwise the tab it reports
 * selects the API, and the other tab branches once more on the card parameter's small tab.
 */
using Quaritro.Story.Campaign;
using Quaritro.Story.Card;
using Quaritro.Story.Main;
using Quaritro.Story.Roman;
using System;
using Quaritro.Story.Events;
using StorySelectParamCard = Quaritro.Story.Card.StorySelectParam;
using StorySelectParamRoman = Quaritro.Story.Roman.StorySelectParam;

namespace Quaritro.Story {
	public static class StoryFinishApiFactory {
		public static BaseStoryFinishApi Create(object returnSceneParam, int storyId) {
			if (!(returnSceneParam is IStorySelectParam)) {
				return new MainStoryFinishApi(storyId);
			}

			switch (((IStorySelectParam) returnSceneParam).GetCurrentStoryPart()) {
				case StoryPartCategory.main:
					return new MainStoryFinishApi(storyId);

				case StoryPartCategory.sub:
					return new RomanStoryFinishApi(storyId);
				
				case StoryPartCategory.events:
					return new StoryEventFinishApi(storyId);

				case StoryPartCategory.other:
					// The other tab expects a Card.StorySelectParam here; any other
					// IStorySelectParam type makes this cast throw InvalidCastException.
					StorySelectParamCard cardStorySelectParam = (StorySelectParamCard)returnSceneParam;
					switch (cardStorySelectParam.CurrentSmallTab) {
						case StoryOtherCategory.Card:
							return new CardStoryFinishApi(storyId);

						case StoryOtherCategory.Quest:
							// The quest flag is passed to the API as an int, 1 for true and 0 for
							// false.
							return new QuestStoryFinishApi(cardStorySelectParam.MQuestId, cardStorySelectParam.TalkExp, cardStorySelectParam.IsQuest ? 1 : 0);

						default:
							throw new ArgumentOutOfRangeException();
					}

				case StoryPartCategory.campaign:
					return new StoryCampaignFinishApi(storyId);

				default:
					return new MainStoryFinishApi(storyId);
			}
		}
	}
}
