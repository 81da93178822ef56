/*
 * Fades a full-screen white Image in over 0.4 s to cover a scene change and back out over 0.4 s,
 * and each coroutine ends when its fade completes.
 */
namespace RALDATOR.UpperView
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 汎用の白フェードアウト遷移画面.
    /// </summary>
    public class FadeWhiteTransitionView : MonoBehaviour, IUpperView
    {
        [SerializeField] Image _blackImage = null;

        /// <summary>
        /// シーンのフェードアウトアニメーション.
        /// </summary>
        public IEnumerator PlayShowAnimation()
        {
            // Setting transparent white first means DOFade, which only changes alpha, runs from
            // invisible to opaque white even if the image was left in another state.
            _blackImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            yield return _blackImage.DOFade(1.0f, 0.4f).WaitForCompletion();
        }


        /// <summary>
        /// シーンのフェードインアニメーション.
        /// </summary>
        public IEnumerator PlayHideAnimation()
        {
            _blackImage.color = Color.white;
            yield return _blackImage.DOFade(0.0f, 0.4f).WaitForCompletion();
        }
    }
}
