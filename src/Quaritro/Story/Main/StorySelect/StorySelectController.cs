using System.Collections;
using System.Collections.Generic;
using Quaritro.Quest;
using Quaritro.ScriptEngine;
using Quaritro.Story.Campaign;
using Quaritro.Story.Card;
using Quaritro.Story.Roman;
using SolteDor;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Main.StorySelect
{
    /// <summary>
    /// One route page of the story list: a button per episode, copied from a hidden template.
    /// </summary>
    public class StorySelectController : RALDATOR.UI.ItemListerCell<StoryRouteDtoBase>
    {
        [SerializeField]
        private StoryButtonController _storyButton;
        [SerializeField]
        private ScrollRect _scrollRect;

        private List<StoryButtonController> _storyButtons = new List<StoryButtonController>();

        /// <summary>
        /// Redraws the cell for a route, replacing any buttons from the route drawn before.
        /// </summary>
        protected override IEnumerator DrawData(StoryRouteDtoBase route)
        {
            // Only the copies are in the list, so the template itself is never destroyed.
            foreach (var button in _storyButtons)
            {
                Destroy(button.gameObject);
            }
            _storyButtons.Clear();

            // An episode counts as following a released one when it is the first or the one
            // before it is released.
            List<StoryDtoBase> storyList = route.GetStoryList();
            for (int i = 0; i < storyList.Count; i++)
            {
                // Copies go under the template's parent, so they sit beside it in the same layout.
                var button = Instantiate(_storyButton, _storyButton.transform.parent);
                // This is needed from the second draw on: the template is hidden at the end of the
                // first draw, and its copies start hidden like it.
                button.gameObject.SetActive(true);
                button.Initialize(storyList[i], i == 0 || storyList[i - 1].release_flag, route);
                _storyButtons.Add(button);
            }
            _storyButton.gameObject.SetActive(false);
            yield break;
        }

        public StoryButtonController GetFirstStoryCell()
        {
            // Null when the route has no episodes.
            return _storyButtons.Count > 0 ? _storyButtons[0] : null;
        }

        /// <summary>
        /// Stops the episode list from scrolling.
        /// </summary>
        public void ScrollInvalid()
        {
            _scrollRect.enabled = false;
        }

        /// <summary>
        /// Reports the start of the episode with the start request of its tab, then opens story
        /// preparation; the story select scene with param is where the story returns to. If the
        /// request fails, nothing happens.
        /// </summary>
        public static void StartStory(StoryDtoBase story, IStorySelectParam param)
        {
            // Quest episodes start through the quest API, and the script name comes from its
            // response. Here param must be a Card.StorySelectParam, or the cast throws.
            if (story is StoryQuestDto)
            {
                var quest = (StoryQuestDto)story;
                var questParam = (Card.StorySelectParam)param;
                questParam.MQuestId = quest.m_quest_id;
                questParam.TalkExp = quest.talk_exp;
                questParam.IsQuest = false;
                new QuestStoryStartApi(quest.m_quest_id, quest.talk_exp, 0).Connect<QuestStoryDto>((suc, result) =>
                {
                    if (!suc)
                    {
                        return;
                    }
                    GotoStoryPrepare(story, result.story_info.script_file_name, story.title, questParam);
                });
                return;
            }

            BaseStoryStartApi api;
            // Other episodes pick the start API by the current tab. Any part not listed uses
            // MainStoryStartApi.
            switch (param.GetCurrentStoryPart())
            {
                case StoryPartCategory.sub:
                    api = new RomanStoryStartApi();
                    break;
                case StoryPartCategory.other:
                    api = new CardStoryStartApi();
                    break;
                case StoryPartCategory.events:
                    api = new StoryEventStartApi();
                    break;
                case StoryPartCategory.campaign:
                    api = new StoryCampaignStartApi();
                    break;
                default:
                    api = new MainStoryStartApi();
                    break;
            }
            api.AddStoryId(story.m_story_id).Connect<BaseDto>((suc, result) =>
            {
                if (!suc)
                {
                    return;
                }
                // The script name here comes from the list entry, not from the response.
                GotoStoryPrepare(story, story.script_file_name, story.title, param);
            });
        }

        /// <summary>
        /// Opens story preparation with the player's names and the persistent data path as save
        /// directory. Leaving it returns to StorySelect with the same param.
        /// </summary>
        private static void GotoStoryPrepare(StoryDtoBase story, string scriptFileName, string title, IStorySelectParam param)
        {
            var playerData = SingletonBehaviour<ContentsDataManager>.Instance.playerData;
            SceneTransitionManager.GotoScene(SceneType.StoryPrepare, new StoryPrepareData
            {
                scriptFileName = scriptFileName,
                userFirstName = playerData.first_name,
                userLastName = playerData.last_name,
                storyName = story.name,
                storyTitle = title,
                saveDir = VCPlugin.GetPersistentDataPath(),
                storyId = story.m_story_id,
                returnSceneType = SceneType.StorySelect,
                returnSceneParam = param
            }, TransitionType.FadeBlack);
        }
    }
}
