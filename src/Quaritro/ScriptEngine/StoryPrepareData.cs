/*
 * Holds the data a story run needs: script, save and server locations, the user's name parts,
 * story ids and titles, how the story ended, and the scene and parameter to return to afterward.
 */
namespace Quaritro.ScriptEngine
{
	public class StoryPrepareData
	{
        public string scriptFileName;
        public string userFirstName;
        public string userLastName;
        public string saveDir;
        public string nextStoryId;
        public object returnData;
        public StoryEndStatus endStatus;
        public string chapterName;
        public string storyName;
        public string storyTitle;
        public string serverDir;
        public int storyId;
        public RALDATOR.UpperView.SceneType returnSceneType;
        public object returnSceneParam;

        public StoryPrepareData()
        {
        }
    }
}
