/*
 * Shows queued toasts one at a time in a single header cell. The head of the queue is the message
 * on screen and stays queued while it shows, so ShowMessage starts playback only when its info is
 * the only entry. ShowNext drops the cell from y = 100 to 0, holds it for _showDuration, then
 * calls HideCurrent. HideCurrent raises the cell back to 100, dequeues the head, and either shows
 * the next entry or, when the queue is empty, clears _showingFlag and fires onCompleteAllMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace RALDATOR.UpperView {
    public class HeaderToastContainer : MonoBehaviourWithInit, IToastContainer {
        [SerializeField]
        CanvasGroup _messageCell;

        [SerializeField]
        Text _messageText;

        [SerializeField]
        float _showDuration;

        public Action onCompleteAllMessage {
		    set {
			    _onCompleteAllMessage = value;
		    }
	    }
	    Action _onCompleteAllMessage;

        Sequence _sequence;

		Queue<ToastInfo> _messageInfoQueue = new Queue<ToastInfo>();

        bool _showingFlag; // 状態の暗黙的な判定にロジックが介入しないように、明示的なフラグを別に用意してみる

		protected override void Init () {
			_messageCell.alpha = 0f;
			_showingFlag = false;
		}

        void OnDestroy() {
            if(_sequence != null) {
                _sequence.Kill();
            }
        }

        public void ShowMessage(ToastInfo info) {
            InitIfNeeded();

            _messageInfoQueue.Enqueue(info);
            if(_messageInfoQueue.Count == 1) {
                ShowNext();
            }
        }

        public void HideAllMessage() {
            InitIfNeeded();

            // With the queue cleared first, HideCurrent's completion finds it empty, skips the
            // dequeue and ends the run.
            _messageInfoQueue.Clear();
            // When nothing is showing there is no animation to cancel and no completion to
            // deliver.
            if(_showingFlag) {
                HideCurrent();
            }
        }

        void ShowNext() {
            _showingFlag = true;

            var info = _messageInfoQueue.Peek();
            _messageText.text = info.message;
            _messageCell.alpha = 1f;
            _messageCell.transform.localPosition = new Vector3(0f, 100f, 0f);

            if(_sequence != null) {
                _sequence.Kill();
            }

            _sequence = DOTween.Sequence().Append(
                _messageCell.transform.DOLocalMoveY(0f, 0.5f).SetEase(Ease.OutCubic)
            ).AppendInterval(
                _showDuration // 表示する秒数
            ).OnComplete(
                () => {
                    _sequence = null;
                    HideCurrent();
                }
            ).Play();
        }

        void HideCurrent() {
            // Killing the hold here means the HideCurrent that ShowNext scheduled never also runs.
            if(_sequence != null) {
                _sequence.Kill();
            }

            _sequence = DOTween.Sequence().Append(
                _messageCell.transform.DOLocalMoveY(100f, 0.5f).SetEase(Ease.OutCubic)
            ).OnComplete(
                () => {
                    _sequence = null;
                    // Guarded because HideAllMessage may have emptied the queue during the slide.
                    if(_messageInfoQueue.Count > 0) {
                        _messageInfoQueue.Dequeue();
                    }
                    if(_messageInfoQueue.Count > 0) {
                        ShowNext();
                    } else {
                        _showingFlag = false;

                        if(_onCompleteAllMessage != null) {
                            _onCompleteAllMessage();
                        }
                    }
                }
            ).Play();
        }

        GameObject IToastContainer.gameObject { get { return this.gameObject; } }
    }
}
