/*
 * Base request for opening a main story; AddStoryId posts the id under ParameterKey and returns
 * the same instance for chaining.
 */
namespace Quaritro.Story
{
	public class BaseStoryReleaseApi : AbstractApi
	{
		public override string ApiName => "story/main_open";

		protected string ParameterKey;
		public virtual BaseStoryReleaseApi AddStoryId(int storyId)
		{
			PostParameter.Add(ParameterKey, storyId);
			return this;
		}
	}
}
