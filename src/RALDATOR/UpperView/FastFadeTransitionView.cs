/*
 * Fades a full-screen black Image in or out over 0.2 s and times each coroutine with a fixed wait
 * rather than by waiting on the tween.
 */
namespace RALDATOR.UpperView
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class FastFadeTransitionView : MonoBehaviour, IUpperView
    {
        [SerializeField] Image _blackImage = null;

        public IEnumerator PlayShowAnimation()
        {
            _blackImage.color = Color.clear;
            // This tween is not awaited; the equal 0.2 s wait below ends the coroutine at about
            // the moment the fade finishes.
            _blackImage.DOFade(1.0f, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }


        public IEnumerator PlayHideAnimation()
        {
            _blackImage.color = Color.black;
            _blackImage.DOFade(0.0f, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }
    }
}
