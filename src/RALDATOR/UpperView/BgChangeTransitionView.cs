/*
 * Plays a logo burst for a background-change transition: the logo bounces to 0.8 scale, then zooms
 * to 18 times while its Image fades out; hiding does nothing.
 */
namespace RALDATOR.UpperView
{
    using System.Collections;
    using UnityEngine;
    using DG.Tweening;
    using UnityEngine.UI;

    public class BgChangeTransitionView : MonoBehaviour, IUpperView
    {
        [SerializeField] RectTransform logo = null;

        public IEnumerator PlayShowAnimation()
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(logo.DOScale(new Vector3(0.8f, 0.8f), 0.2f).SetEase(Ease.OutBounce))
                .Insert(0.3f,logo.DOScale(new Vector3(18.0f, 18.0f), 0.6f).SetEase(Ease.OutExpo))
                .Insert(0.4f, logo.GetComponent<Image>().DOFade(0.0f, 0.3f))
                .Play();

            // Waits only 0.3 s of a 0.9 s sequence, so the coroutine ends while the zoom and the
            // fade are still running.
            yield return new WaitForSeconds(0.3f);
        }


        public IEnumerator PlayHideAnimation()
        {
            yield break;
        }
    }
}
