/*
 * Shows queued tutorial messages in a balloon one at a time, advancing on taps of a screen trigger
 * and placing the next mark and voice icon against the laid-out balloon. ShowMessage adds to the
 * queue and starts a display loop only when none is counted as running, and that loop leaves the
 * last message up. ShowMessageAndWait adds several messages and runs a loop inside the caller's
 * coroutine that waits for a tap on each one. _runningLoopCount is shared by all loops and
 * OnDisable, and the show and hide animations scale and fade the container.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using RALDATOR.Sound;
using Quaritro.Tutorial;

namespace RALDATOR.UpperView
{
    public class TutorialMessageView : MonoBehaviour, IUpperView
    {
        [Header("Message View")]
        [SerializeField]
        private Text _messageText;
        [SerializeField]
        private GameObject _nextIndicator;
        [SerializeField]
        private RawImage _image;
        [SerializeField]
        private RawImage _charaImage;
        [SerializeField]
        private RectTransform _messageBase;
        [SerializeField]
        private RectTransform _balloonTip;
        [SerializeField]
        private RectTransform _voiceIcon;

        [Header("Container")]
        [SerializeField]
        private CanvasGroup _messageContainer;
        [SerializeField]
        private ObservableEventTrigger _tapScreenTrigger;
        
        private bool _completedDrawing;
        /// <summary>
        /// Shared by every loop; messages queued while a loop runs are shown by that loop.
        /// </summary>
        private Queue<TutorialMessageInfo> _messageInfoQueue = new Queue<TutorialMessageInfo>();
        /// <summary>
        /// Counts ShowMessage_Inner runs that have started and not finished; ShowMessage starts a
        /// new loop only at zero or below.
        /// </summary>
        private int _runningLoopCount;


        private void Draw(TutorialMessageInfo info, bool needsNext)
        {
            _messageText.text = info.message;
            // The loop decides whether another tap is expected, and the next mark shows only then.
            _nextIndicator.gameObject.SetActive(needsNext);
            _image.gameObject.SetActive(info.detailedImage != null);
            if (info.detailedImage != null)
            {
                _image.texture = info.detailedImage;
                // Sizes the image to the texture's own pixel size.
                _image.SetNativeSize();
            }

            // A null chara image keeps the texture of the previous message.
            if (info.charaImage != null)
            {
                _charaImage.texture = info.charaImage;
            }
            
            // Rebuilds the layout now so the balloon size reflects the new text and image.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_messageBase);
        }

        public void ShowMessage(TutorialMessageInfo messageInfo)
        {
            _messageInfoQueue.Enqueue(messageInfo);
            // The last message stays without a next mark and ends without a tap, so the balloon
            // stays open.
            // A running loop shows the queued message itself; a second loop would take it and turn
            // the tap trigger off under the first one.
            if (_runningLoopCount <= 0)
            {
                StartCoroutine(ShowMessage_Inner(true));
            }
        }

        private void OnDisable()
        {
            // Hiding stops the loops this view runs, so none is counted as running after it.
            _runningLoopCount = 0;
        }

        public IEnumerator ShowMessageAndWait(params TutorialMessageInfo[] infos)
        {
            foreach (var info in infos)
            {
                _messageInfoQueue.Enqueue(info);
            }

            // false makes every message, the last included, wait for a tap before this coroutine
            // ends.
            yield return ShowMessage_Inner(false);
        }

        private IEnumerator ShowMessage_Inner(bool stopAtLastMessage)
        {
            // The count rises before the first yield, so a ShowMessage call right after this sees
            // the loop as running.
            _runningLoopCount++;
            _tapScreenTrigger.gameObject.SetActive(true);
            while (_messageInfoQueue != null && _messageInfoQueue.Count > 0)
            {
                TutorialMessageInfo info = _messageInfoQueue.Dequeue();
                // Checked after the dequeue, so it is true when this was the only message left.
                bool isLastMessage = _messageInfoQueue.Count == 0;
                bool isLast = isLastMessage && stopAtLastMessage;
                Draw(info, !isLast);

                // Waits for the end of the frame before reading the balloon's local position and
                // size.
                yield return new WaitForEndOfFrame();
                // The mark sits 38 units below the balloon's local y plus half its height: a
                // balloon at y 0 with height 200 puts the mark at 62 and the voice icon at 100.
                _nextIndicator.transform.localPosition = new Vector3(
                    _nextIndicator.transform.localPosition.x, _messageBase.localPosition.y + _messageBase.sizeDelta.y / 2 - 38);

                // ボイスアイコンの位置調整・表示制御
                _voiceIcon.transform.localPosition = new Vector3(
                    _voiceIcon.transform.localPosition.x, _messageBase.localPosition.y + _messageBase.sizeDelta.y / 2);
                _voiceIcon.gameObject.SetActive(info.voiceAvailable);

                if (isLast)
                {
                    // A message queued during the frame wait is shown in place of this one.
                    if (_messageInfoQueue.Count > 0) continue;
                    break;
                }

                // First ends the wait after one click, so each tap advances exactly one message.
                yield return _tapScreenTrigger.OnPointerClickAsObservable().First().ToYieldInstruction();
                SoundManager.SystemSE.Play(SystemSEType.ButtonPositive);
            }

            // The guard keeps the count from dropping below zero when OnDisable has already reset
            // it.
            if (_runningLoopCount > 0) _runningLoopCount--;
            _tapScreenTrigger.gameObject.SetActive(false);
        }

        public IEnumerator PlayShowAnimation()
        {
            _messageContainer.alpha = 0f;
            // x and y start at zero while z stays 1; the scale takes 0.4 seconds and the fade 0.3,
            // so the 0.4 second wait covers both.
            _messageContainer.transform.localScale = new Vector3(0, 0, 1);
            _messageContainer.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
            _messageContainer.DOFade(1f, 0.3f);
            
            yield return new WaitForSeconds(0.4f);
        }

        public IEnumerator PlayHideAnimation()
        {
            _messageContainer.transform.localScale = Vector3.one;
            _messageContainer.transform.DOScale(new Vector3(0, 0, 1), 0.4f).SetEase(Ease.InCubic);
            // The fade starts 0.1 seconds into the 0.4 second shrink and lasts 0.3, so both end
            // together when the final wait is over.
            yield return new WaitForSeconds(0.1f);
            _messageContainer.DOFade(0f, 0.3f);

            yield return new WaitForSeconds(0.3f);
        }

    }

    /// <summary>
    /// Message data for TutorialMessageView; Draw reads message, detailedImage and charaImage, and
    /// the display loop reads voiceAvailable.
    /// </summary>
    public class TutorialMessageInfo
    {
        public string message;
        public Vector2 position;
        public Texture detailedImage;
        public Texture charaImage;
        public TutorialChara _chara;
        public bool voiceAvailable;

        public TutorialMessageInfo(string message, Vector2 position = default(Vector2), Texture detailedImage = null, Texture charaImage = null, bool voiceAvailable = false)
        {
            this.message = message;
            this.position = position;
            this.detailedImage = detailedImage;
            this.charaImage = charaImage;
            this.voiceAvailable = voiceAvailable;
        }

        /// <summary>
        /// Stores the TutorialChara in _chara and leaves charaImage null, so with this constructor
        /// Draw keeps the previous chara texture.
        /// </summary>
        public TutorialMessageInfo(string message, Vector2 position, Texture detailedImage, TutorialChara charaImage, bool voiceAvailable = false)
        {
            this.message = message;
            this.position = position;
            this.detailedImage = detailedImage;
            this._chara = charaImage;
            this.voiceAvailable = voiceAvailable;
        }
    }
}
