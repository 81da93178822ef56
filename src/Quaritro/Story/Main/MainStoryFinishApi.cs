/*
 * Request for the story/main_finish endpoint that posts the finished story id as m_story_id; the
 * dummy file name is taken unchanged from the base class.
 */
using Quaritro.Story;

namespace Quaritro.Story.Main
{
    public class MainStoryFinishApi : BaseStoryFinishApi
    {
        public override string ApiName { get { return "story/main_finish"; } }

        override public string DummyJsonFileName
        {
            get
            {
                return base.DummyJsonFileName;
            }
        }
		public MainStoryFinishApi(int storyId)
		{
			this.PostParameter.Add("m_story_id", storyId);
		}
    }
}
