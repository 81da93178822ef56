/*
 * Drives the two-choice view, where a side is chosen either by tapping one of two
 * QuestPlaySelectButtonController buttons or by dragging until a forward button has moved far
 * enough toward the left or right target. Awake routes both buttons' clicks to the left and right
 * callbacks, and Update invokes the same callbacks when a drag passes the threshold.
 * SetInteractable gates both paths. SelectButton turns them off, stores which side won and
 * animates it, and Reset relies on those stored sides to fade everything back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Quest.Main
{
    /// <summary>
    /// 2択の選択肢に関するViewコンポーネント。
    /// </summary>
    public class QuestPlaySelectButtonGroupController : MonoBehaviour
    {
        // ドラッグ時のフォワードボタン
        [SerializeField]
        private Image _fowardButton;
        [SerializeField]
        private RectTransform _rightTarget;
        [SerializeField]
        private RectTransform _leftTarget;
        [SerializeField]
        private RectTransform _dragTarget;

        // 個別ボタンコントローラ
        [SerializeField]
        private QuestPlaySelectButtonController _buttonControllerRight;
        [SerializeField]
        private QuestPlaySelectButtonController _buttonControllerLeft;

        [SerializeField]
        private CanvasGroup _selectBaseCanvasGroup;
        [SerializeField]
        private CanvasGroup _selectGuideCanvasGroup;

        private Image _buttonImageRight;
        private Image _buttonImageLeft;
        // 選択された側
        private QuestPlaySelectButtonController _selectButton;
        // 選択されていない側
        private QuestPlaySelectButtonController _unselectButton;

        private UnityAction _onClickRight;
        private RectTransform _fowardTarget;
        private UnityAction _onClickLeft;
        private float _tempRate;
        private Vector3 _initPosition;
        /// <summary>
        /// Update clears this itself after a drag choice, so drags stay ignored until
        /// SetInteractable(true) is called.
        /// </summary>
        private bool _intracatable;

        // ▼ プロパティ。
        /// <summary>
        /// 右ボタン画像
        /// </summary>
        public Image buttonImageRight { set { _buttonImageRight = value; } }
        /// <summary>
        /// 左ボタン画像
        /// </summary>
        public Image buttonImageLeft { set { _buttonImageLeft = value; } }
        /// <summary>
        /// 選択したボタンのコントローラー
        /// </summary>
        public QuestPlaySelectButtonController selectButton { get { return _selectButton; } }
        /// <summary>
        /// 選択していないボタンのコントローラー
        /// </summary>
        public QuestPlaySelectButtonController unselectButton { get { return _unselectButton; } }
        /// <summary>
        /// 右側クリック
        /// </summary>
        public UnityAction onClickRight { set { _onClickRight = value; } }
        /// <summary>
        /// 左側クリック
        /// </summary>
        public UnityAction onClickLeft { set { _onClickLeft = value; } }

        // ▼ Unityイベント。
        void Awake()
        {
            _initPosition = _fowardButton.rectTransform.localPosition;
            // The lambdas read the callback fields at click time, so callbacks set through the
            // properties after Awake still apply; while a callback is null, its click does
            // nothing.
            _buttonControllerLeft.SetBuutonListner(() => { if (_onClickLeft != null) _onClickLeft(); });
            _buttonControllerRight.SetBuutonListner(() => { if (_onClickRight != null) _onClickRight(); });
        }

        private void Update()
        {
            if (!_intracatable)
                return;

            // 画面の半分の値を360として割合出し
            float rate = _dragTarget.localPosition.x / 360;
            float absRate = Mathf.Abs(rate);
            // _tempRate is never written in this class and stays 0, so frames where the drag
            // target is exactly at x 0 are skipped.
            if (rate == _tempRate)
                return;

            _fowardTarget = rate > 0 ? _rightTarget : _leftTarget;
            float distanceY = _initPosition.y - _fowardTarget.localPosition.y;
            // X moves by the target's X scaled by absRate, and Y covers the fraction absRate of
            // the way to the target Y: with absRate 0.5, start Y -200 and target Y 0, distanceY is
            // -200 and Y becomes -100.
            float localX = _initPosition.x + _fowardTarget.localPosition.x * absRate;
            float localY = _initPosition.y + -distanceY * absRate;
            _fowardButton.rectTransform.localPosition = new Vector3(localX, localY);
            // This is reached at |x| ≥ 252 (0.7 × 360); input is cut off first so the choice fires
            // once, then the chosen side's callback is called directly.
            if (absRate >= 0.7f)
            {
                _intracatable = false;
                if (_fowardTarget == _rightTarget)
                {
                    _onClickRight();
                }
                if (_fowardTarget == _leftTarget)
                {
                    _onClickLeft();
                }
            }
        }

        /// <summary>
        /// 選択アニメーション
        /// </summary>
        public void SelectButton(SelectStatus selectBranch)
        {
            SetInteractable(false);
            switch (selectBranch)
            {
                case SelectStatus.Left:
                    _selectButton = _buttonControllerLeft;
                    _unselectButton = _buttonControllerRight;
                    _fowardTarget = _leftTarget;
                    break;

                case SelectStatus.Right:
                    _selectButton = _buttonControllerRight;
                    _unselectButton = _buttonControllerLeft;
                    _fowardTarget = _rightTarget;
                    break;
                // Other statuses keep the previously stored buttons and target, so the animation
                // below reuses them.
                default:
                    break;
            }
            // The move takes 0.6 s, and each Join starts a 0.3 s fade of the unchosen button, the
            // base and the guide at the same moment as the move.
            DOTween.Sequence()
                   .Append(_fowardButton.rectTransform.DOLocalMove(_fowardTarget.localPosition, 0.6f).SetEase(Ease.OutExpo))
                   .Join(_unselectButton.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InQuint))
                   .Join(_selectBaseCanvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InQuint))
                   .Join(_selectGuideCanvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InQuint))
                   .Play();
        }

        /// <summary>
        /// 選択終了時の処理
        /// </summary>
        /// <param name="onComplete"></param>
        public void Reset(Action onComplete)
        {
            DOTween.Sequence()
                   .Append(_unselectButton.canvasGroup.DOFade(1f, 0.1f).SetEase(Ease.InQuint))
                   .Join(_selectBaseCanvasGroup.DOFade(1f, 0.1f).SetEase(Ease.InQuint))
                   .Join(_selectGuideCanvasGroup.DOFade(1f, 0.1f).SetEase(Ease.InQuint))
                   .OnComplete(() => { if (onComplete != null) onComplete(); })
                   .Play();
            // These run immediately, not after the fade: the character resets and the forward
            // button jumps to (0, -270), not to the position saved in Awake.
            _selectButton.ResetChara();
            _fowardButton.transform.localPosition = new Vector3(0, -270F);
        }

        /// <summary>
        /// 操作可能状態設定
        /// </summary>
        /// <param name="enabled"></param>
        public void SetInteractable(bool enabled)
        {
            _intracatable = enabled;
            _buttonControllerLeft.SetInteractable(enabled);
            _buttonControllerRight.SetInteractable(enabled);
        }

        /// <summary>
        /// アイテムパーツ画像セット
        /// </summary>
        /// <param name="leftType"></param>
        /// <param name="rightType"></param>
        public void SetButtonParts(DropType leftType, DropType rightType)
        {
            // Each button looks its type up in its four-entry sprite map.
            _buttonControllerRight.SetPartsItemType(rightType);
            _buttonControllerLeft.SetPartsItemType(leftType);
        }
    }
}
