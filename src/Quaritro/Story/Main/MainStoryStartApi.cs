/*
 * Request for the story/main_start endpoint: the id constructor posts m_story_id directly, while
 * the parameterless one only sets parameterKey to that name.
 */
using UnityEngine;
/// <summary>
/// メインストーリー　ストーリー開始
/// </summary>
namespace Quaritro.Story.Main
{
    public class MainStoryStartApi : BaseStoryStartApi
    {
		public override string ApiName { get { return "story/main_start"; } }

		public MainStoryStartApi()
		{
			this.parameterKey = "m_story_id";
		}

		public MainStoryStartApi(int storyId)
		{
			this.PostParameter.Add("m_story_id", storyId);
		}
    }
}
