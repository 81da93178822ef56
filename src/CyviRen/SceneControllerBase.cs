/*
 * Base for scene controllers in which every transition hook is a coroutine that finishes at once,
 * so subclasses override only the hooks they need.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen
{
	public abstract class SceneControllerBase : MonoBehaviour, ITransitionHandler
	{
		public virtual IEnumerator OnEnterScene()
		{
			yield break;
		}

		public virtual IEnumerator OnAppearScene()
		{
			yield break;
		}

		public virtual IEnumerator OnDisappearScene()
		{
			yield break;
		}

		public virtual IEnumerator OnExitScene()
		{
			yield break;
		}
	}
}
