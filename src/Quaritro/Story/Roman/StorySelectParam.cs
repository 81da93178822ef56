/*
 * Return parameter for the sub (roman) story tab: it keeps a character id and reports its tab,
 * which the constructor sets to sub.
 */
using Quaritro.Model;

namespace Quaritro.Story.Roman {
	public struct StorySelectParam : IStorySelectParam {
        public int CharaId;
        public StoryPartCategory CurrentTab;

        public StorySelectParam(int charaId) {
            CharaId = charaId;
            CurrentTab = StoryPartCategory.sub;
        }

        public StoryPartCategory GetCurrentStoryPart() {
            return CurrentTab;
        }
	}
}
