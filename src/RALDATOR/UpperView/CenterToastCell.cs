/*
 * One toast row for the centered stack. ShowAndHide writes the message, slides the root from x =
 * -100 to 0 while fading it in, holds it for showDuration, then calls onStartHide and hands over
 * to Hide. Hide slides the root on to x = 100 while fading it out, then calls onFinishHide. Both
 * use the one _sequence field, and each start kills the running sequence first, so a Hide call
 * during the hold cancels the pending onStartHide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace RALDATOR.UpperView {
	public class CenterToastCell : MonoBehaviour {
        Sequence _sequence;

		[SerializeField]
        CanvasGroup _rootContainer;

        [SerializeField]
        Text _messageText;

        /// <summary>
        /// Stops a running tween from animating this object after it is destroyed.
        /// </summary>
        void OnDestroy() {
            if(_sequence != null) {
                _sequence.Kill();
            }
        }

        public void ShowAndHide(ToastInfo info, float showDuration, Action onStartHide, Action onFinishHide) {
            _messageText.text = info.message;

            // アニメーション前の状態へ初期化
            _rootContainer.transform.localPosition = new Vector3 (-100f, 0f, 0f);
            _rootContainer.alpha = 0f;

            if(_sequence != null) {
                _sequence.Kill();
            }

            // 引数で指定した秒数メッセージを表示する
            _sequence = DOTween.Sequence().Append(
                _rootContainer.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutQuad)
            ).Join(
                _rootContainer.DOFade(1f, 0.5f).SetEase(Ease.OutCubic)
            ).AppendInterval(
                showDuration // 表示する秒数
            ).OnComplete(
                () => {
                    // Cleared first, so Hide, which kills any live _sequence, does not kill the
                    // sequence that is completing now.
                    _sequence = null;
                    // 非表示へ
                    if(onStartHide != null) {
                        onStartHide();
                    }
                    Hide(onFinishHide);
                }
            ).Play();
        }

        public void Hide(Action onFinishHide) {
            if(_sequence != null) {
                _sequence.Kill();
            }

            _sequence = DOTween.Sequence().Append(
                _rootContainer.transform.DOLocalMoveX(100f, 0.5f).SetEase(Ease.OutQuad)
            ).Join(
                _rootContainer.DOFade(0f, 0.5f).SetEase(Ease.OutCubic)
            ).OnComplete(
                () => {
                    _sequence = null;
                    if(onFinishHide != null) {
                        onFinishHide();
                    }
                }
            ).Play();
        }
	}
}
