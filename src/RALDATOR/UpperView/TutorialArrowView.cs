/*
 * Points an arrow at a spot for tutorials. Init gives each entry of _arrows its own looping tween
 * and pauses it. Each index is cast to TutorialArrowDirection, so arrow i stands for direction i.
 * ShowArrow moves the container to the target, activates only the chosen arrow and restarts its
 * loop, pausing the others.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using RALDATOR.UI;

namespace RALDATOR.UpperView {
	public enum TutorialArrowDirection {
		Up, Down, Left, Right
	}

	// チュートリアルでオブジェクトへ矢印を指して説明するビュー
    public class TutorialArrowView : MonoBehaviourWithInit, IUpperView {
        [SerializeField] CanvasGroup _arrowContainer;

        [SerializeField] Graphic[] _arrows;

        Sequence[] sequences; // アニメーション用

        protected override void Init () {
            _arrowContainer.alpha = 0f;

            sequences = new Sequence[_arrows.Length];

            // 矢印を指定秒数ごとにうごかす
            for (int i = 0; i < _arrows.Length; ++i) {
                var arrow = _arrows[i];
                arrow.transform.localPosition = GetInitialArrowPosition((TutorialArrowDirection)i);
                arrow.SetAlpha(0f);
                // One loop lasts 1.25 s: the arrow slides from its offset to the container's
                // origin over 1 s and fades in during the first 0.15 s. It then fades out over
                // 0.15 s and waits 0.1 s, and -1 repeats this forever.
                sequences[i] = DOTween.Sequence().Append(
                    arrow.transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutQuad)
                ).Join(
                    arrow.DOFade(1f, 0.15f).SetEase(Ease.OutCubic)
                ).Append(
                    arrow.DOFade(0f, 0.15f)
                ).AppendInterval(0.1f).SetLoops(-1);

                sequences[i].Pause();
            }
        }

        // 指定した座標に矢印を表示する
        public void ShowArrow(Vector2 targetPosition, TutorialArrowDirection direction) {
            InitIfNeeded();
            _arrowContainer.transform.localPosition = targetPosition;

            // 選択した方向の矢印以外は非表示
            for (int i = 0; i < _arrows.Length; ++i) {
                var flag = i == (int)direction;
                var arrow = _arrows[i];
                arrow.gameObject.SetActive(flag);
                if (flag) {
                    sequences[i].Restart(true, -1f);
                } else {
                    sequences[i].Pause();
                }
            }
        }

        Vector3 GetInitialArrowPosition(TutorialArrowDirection direction) {
            var arrow = _arrows[(int)direction];
            // Offsets by half the arrow's rect toward the side it points away from, so a 40 by 60
            // Up arrow starts at (0, -30) and moves up to the target. Indices past Right fall to
            // the default and start at the origin.
            var w = 0.5f * arrow.rectTransform.rect.width;
            var h = 0.5f * arrow.rectTransform.rect.height;
            switch (direction) {
                case TutorialArrowDirection.Up   : return new Vector3(       0f, -1f * h, 0f);
                case TutorialArrowDirection.Down : return new Vector3(       0f       ,  h, 0f);
                case TutorialArrowDirection.Left : return new Vector3(       w        , 0f, 0f);
                case TutorialArrowDirection.Right: return new Vector3(-1f * w               , 0f, 0f);
                default: return Vector2.zero;
            }
        }

        // 以降ビュー固有処理
        public IEnumerator PlayShowAnimation() {
            _arrowContainer.alpha = 0f;

            _arrowContainer.DOFade(1f, 0.3f);

            yield return new WaitForSeconds(0.3f);
        }

        public IEnumerator PlayHideAnimation() {
            _arrowContainer.DOFade(0f, 0.3f);

            yield return new WaitForSeconds(0.3f);
        }
    }
}
