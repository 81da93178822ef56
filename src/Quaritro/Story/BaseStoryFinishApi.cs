/*
 * Base for the story finish calls; each shown subclass overrides ApiName and adds its parameters
 * in its constructor.
 */
using UnityEngine;

namespace Quaritro.Story
{
	public class BaseStoryFinishApi : AbstractApi
	{
		public override string ApiName => string.Empty;
	}
}
