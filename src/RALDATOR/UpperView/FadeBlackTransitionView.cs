/*
 * Fades a full-screen black Image in over 0.4 s to cover a scene change and out over 0.4 s to
 * reveal the next one, and each coroutine ends only when its fade completes.
 */
namespace RALDATOR.UpperView
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 汎用の黒フェードアウト遷移画面.
    /// </summary>
    public class FadeBlackTransitionView : MonoBehaviour, IUpperView
    {
        [SerializeField] Image _blackImage = null;

        /// <summary>
        /// シーンのフェードアウトアニメーション.
        /// </summary>
        public IEnumerator PlayShowAnimation()
        {
            // Starting from transparent black means the fade always begins at zero alpha, whatever
            // state an earlier run left behind.
            _blackImage.color = Color.clear;
            yield return _blackImage.DOFade(1.0f, 0.4f).WaitForCompletion();
        }


        /// <summary>
        /// シーンのフェードインアニメーション.
        /// </summary>
        public IEnumerator PlayHideAnimation()
        {
            _blackImage.color = Color.black;
            yield return _blackImage.DOFade(0.0f, 0.4f).WaitForCompletion();
        }
    }
}
