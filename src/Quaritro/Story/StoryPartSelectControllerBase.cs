/*
 * Base for Unity components that build one story tab from its DTO.
 */
using UnityEngine;

namespace Quaritro.Story {
	public abstract class StoryPartSelectControllerBase : MonoBehaviour {
		public abstract void Initialize(StoryPartDtoBase dto);
	}
}
