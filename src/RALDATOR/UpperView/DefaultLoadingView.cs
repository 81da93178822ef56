/*
 * Fades a canvas group in from transparent or out to transparent over 0.4 seconds, each coroutine
 * waiting out the fade before finishing.
 */
using UnityEngine;
using DG.Tweening;

namespace RALDATOR.UpperView
{
	public class DefaultLoadingView : MonoBehaviour, IUpperView
	{
		[SerializeField] CanvasGroup _container;

		public System.Collections.IEnumerator PlayShowAnimation()
		{
			_container.alpha = 0;
			_container.DOFade(1, 0.4f);
			yield return new WaitForSeconds(0.4f);
		}

		public System.Collections.IEnumerator PlayHideAnimation()
		{
			_container.DOFade(0, 0.4f);
			yield return new WaitForSeconds(0.4f);
		}

	}
}
