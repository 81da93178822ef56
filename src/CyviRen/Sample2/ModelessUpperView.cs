/*
 * Free-floating view implementing IUpperView that scales in and out with DOTween tweens of 0.4
 * seconds and removes itself through UpperViewManager.HideAndDestroy.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen.Sample2
{
    public class ModelessUpperView : MonoBehaviour, IUpperView
    {
        [SerializeField] private  UnityEngine.UI.Button _closeButton = null;

        private void Awake()
        {
            _closeButton.onClick.AddListener(delegate
            {
                // Disabled first so further clicks during the hide animation do not request a
                // second destroy.
                _closeButton.interactable = false;
                UpperViewManager.HideAndDestroy(this.gameObject);
            });
        }

        public IEnumerator PlayShowAnimation()
        {
            // Starts from zero on x and y, with z kept at 1, so the view grows out from its pivot.
            transform.localScale = new Vector3(0f, 0f, 1f);

            transform.DOScale(1f, 0.4f)
                .SetEase(Ease.OutBack);

            // The tween runs on its own; waiting the same 0.4 seconds keeps this coroutine alive
            // until the animation ends.
            yield return new WaitForSeconds(0.4f);
        }

        public IEnumerator PlayHideAnimation()
        {
            transform.DOScale(0f, 0.4f)
                .SetEase(Ease.OutQuad);

            yield return new WaitForSeconds(0.4f);
        }
    }
}
