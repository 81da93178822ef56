/*
 * Base request for starting a story; AddStoryId posts the id under parameterKey, which subclasses
 * may replace in their constructors before calling it.
 */
using UnityEngine;

namespace Quaritro.Story
{
	public class BaseStoryStartApi : AbstractApi
	{
		public override string ApiName => "story/main_start";
		protected string parameterKey = "m_story_id";

		/// <summary>
		/// Returns this, so the id can be added in the same expression that builds the request.
		/// </summary>
		public virtual BaseStoryStartApi AddStoryId(int storyId)
		{
			PostParameter.Add(parameterKey, storyId);
			return this;
		}
	}
}
