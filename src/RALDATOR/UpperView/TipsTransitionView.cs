/*
 * Transition cover. The show coroutine bounces the logo down to 0.8 scale; from 0.4 s it then
 * grows the logo to 15 times while the logo fades out and the mask fades in. It waits 1 s, just
 * past the 0.9 s the tween takes. Hiding fades the mask out over 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace RALDATOR.UpperView {
    public class TipsTransitionView : MonoBehaviour, IUpperView {
        [SerializeField]
        RectTransform logo;

        [SerializeField]
        CanvasGroup mask;

        public IEnumerator PlayShowAnimation() {
            DOTween.Sequence ().Append (logo.DOScale (new Vector3 (0.8f, 0.8f), 0.3f).SetEase (Ease.OutBounce))
                .Insert (0.4f, logo.DOScale (new Vector3 (15f, 15f), 0.5f).SetEase (Ease.OutExpo))
                .Join (mask.DOFade (1f, 0.5f)).Join (logo.GetComponent<Image> ().DOFade (0f, 0.5f)).Play ();

            yield return new WaitForSeconds(1f);
        }

        public IEnumerator PlayHideAnimation() {
            mask.DOFade (0, 0.3f).Play();

            yield return new WaitForSeconds(0.3f);
        }
    }
}
